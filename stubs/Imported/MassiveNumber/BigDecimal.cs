// Stand-in for the MassiveNumber library's BigDecimal (a source-imported Unity asset): an immutable
// base-10 number of any size with a fractional part. The arithmetic is the ExtendedNumerics.BigDecimal
// package's; floats and doubles come in by their shortest round-trip text (0.1f is 0.1), and
// ToString()/Parse use the invariant culture so the two round-trip.
using System;
using System.Globalization;
using BI = System.Numerics.BigInteger;
using XD = ExtendedNumerics.BigDecimal;

namespace MassiveNumber
{
    public sealed class BigDecimal : IComparable, IComparable<BigDecimal>, IEquatable<BigDecimal>
    {
        internal readonly XD value;

        public static readonly BigDecimal Zero = new BigDecimal(XD.Zero);

        public BigDecimal(XD value) { this.value = value; }

        /// <summary>Plain or exponent form ("-12.5", "1.5e3"), invariant culture.</summary>
        public static BigDecimal Parse(string s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            s = s.Trim().ToUpperInvariant();
            if (s.Length == 0) throw new FormatException("Empty number");
            return new BigDecimal(XD.Parse(s, CultureInfo.InvariantCulture));
        }

        public static BigDecimal Max(BigDecimal a, BigDecimal b) { return ReferenceEquals(b, null) || a >= b ? a : b; }

        /// <summary>The whole part, truncated toward zero.</summary>
        public BigInteger ToBigInteger()
        {
            return value.Exponent >= 0 ? new BigInteger(value.Mantissa * BI.Pow(10, value.Exponent))
                                       : new BigInteger(value.Mantissa / BI.Pow(10, -value.Exponent));
        }

        public static implicit operator BigDecimal(int v) { return new BigDecimal(new XD(v)); }
        public static implicit operator BigDecimal(decimal v) { return new BigDecimal(new XD(v)); }
        public static implicit operator BigDecimal(float v) { return FromReal(v.ToString("R", CultureInfo.InvariantCulture), v); }
        public static implicit operator BigDecimal(double v) { return FromReal(v.ToString("R", CultureInfo.InvariantCulture), v); }
        public static implicit operator BigDecimal(BigInteger v) { return ReferenceEquals(v, null) ? null : new BigDecimal(new XD(v.value)); }
        public static explicit operator int(BigDecimal v) { return (int)v.ToBigInteger().value; }
        public static explicit operator float(BigDecimal v) { return (float)(double)v; }
        public static explicit operator double(BigDecimal v) { return double.Parse(v.ToString(), CultureInfo.InvariantCulture); }

        static BigDecimal FromReal(string text, double v)
        {
            if (double.IsNaN(v) || double.IsInfinity(v)) throw new OverflowException("Not a finite number: " + text);
            return Parse(text);
        }

        public static BigDecimal operator +(BigDecimal a, BigDecimal b) { return new BigDecimal(a.value + b.value); }
        public static BigDecimal operator *(BigDecimal a, BigDecimal b) { return new BigDecimal(a.value * b.value); }
        public static BigDecimal operator /(BigDecimal a, BigDecimal b)
        {
            if (b.value.IsZero()) throw new DivideByZeroException();
            return new BigDecimal(a.value / b.value);
        }

        public static bool operator <=(BigDecimal a, BigDecimal b) { return a.value <= b.value; }
        public static bool operator >=(BigDecimal a, BigDecimal b) { return a.value >= b.value; }

        public int CompareTo(BigDecimal other) { return ReferenceEquals(other, null) ? 1 : value.CompareTo(other.value); }
        public int CompareTo(object obj) { return CompareTo(obj as BigDecimal); }
        public bool Equals(BigDecimal other) { return !ReferenceEquals(other, null) && value.CompareTo(other.value) == 0; }
        public override bool Equals(object obj) { return Equals(obj as BigDecimal); }
        public override int GetHashCode() { return ToString().GetHashCode(); }

        /// <summary>Plain digits, '.' and no trailing zeros: "-12.5", "1000".</summary>
        public override string ToString()
        {
            BI m = value.Mantissa;
            int e = value.Exponent;
            while (!m.IsZero && (m % 10).IsZero) { m /= 10; e++; }
            if (e >= 0) return (m * BI.Pow(10, e)).ToString(CultureInfo.InvariantCulture);
            string digits = BI.Abs(m).ToString(CultureInfo.InvariantCulture).PadLeft(1 - e, '0');
            return (m.Sign < 0 ? "-" : "") + digits.Substring(0, digits.Length + e) + "." + digits.Substring(digits.Length + e);
        }
    }
}
