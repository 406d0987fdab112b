// Stand-in for the MassiveNumber library's BigInteger (a source-imported Unity asset): an immutable
// whole number of any size. The arithmetic is System.Numerics.BigInteger's. Mixed with a BigDecimal
// (or a float/double, which convert to BigDecimal) the result is computed exactly and truncated
// toward zero back to a BigInteger. ToString() gives plain digits, which Parse and the string
// constructor read back (the save game stores the numbers that way).
using System;
using System.Globalization;
using System.Text;
using BI = System.Numerics.BigInteger;

namespace MassiveNumber
{
    public sealed class BigInteger : IComparable, IComparable<BigInteger>, IEquatable<BigInteger>
    {
        internal readonly BI value;

        public static readonly BigInteger Zero = new BigInteger(BI.Zero);

        public BigInteger() { }
        public BigInteger(BI value) { this.value = value; }
        public BigInteger(int value) { this.value = value; }
        public BigInteger(long value) { this.value = value; }
        /// <summary>Reads what ToString() wrote; null or "" is zero.</summary>
        public BigInteger(string value) { this.value = string.IsNullOrEmpty(value) ? BI.Zero : Parse(value).value; }

        /// <summary>Digits with an optional sign; a decimal or exponent form ("1.5E+3") is truncated.</summary>
        public static BigInteger Parse(string s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            s = s.Trim();
            if (BI.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out BI v)) return new BigInteger(v);
            return BigDecimal.Parse(s).ToBigInteger();
        }

        public static int ToInt32(BigInteger v) { return (int)v.value; }
        public static long ToInt64(BigInteger v) { return (long)v.value; }

        public static implicit operator BigInteger(int v) { return new BigInteger(v); }
        public static implicit operator BigInteger(long v) { return new BigInteger(v); }
        public static explicit operator BigInteger(BigDecimal v) { return v.ToBigInteger(); }
        public static explicit operator int(BigInteger v) { return (int)v.value; }

        public static BigInteger operator -(BigInteger a) { return new BigInteger(-a.value); }
        public static BigInteger operator +(BigInteger a, BigInteger b) { return new BigInteger(a.value + b.value); }
        public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.value - b.value); }
        public static BigInteger operator *(BigInteger a, BigInteger b) { return new BigInteger(a.value * b.value); }
        public static BigInteger operator /(BigInteger a, BigInteger b) { return new BigInteger(a.value / b.value); }
        public static BigInteger operator *(BigInteger a, BigDecimal b) { return ((BigDecimal)a * b).ToBigInteger(); }
        public static BigInteger operator /(BigInteger a, BigDecimal b) { return ((BigDecimal)a / b).ToBigInteger(); }

        public static bool operator <(BigInteger a, BigInteger b) { return a.value < b.value; }
        public static bool operator >(BigInteger a, BigInteger b) { return a.value > b.value; }
        public static bool operator <=(BigInteger a, BigInteger b) { return a.value <= b.value; }
        public static bool operator >=(BigInteger a, BigInteger b) { return a.value >= b.value; }

        public int CompareTo(BigInteger other) { return ReferenceEquals(other, null) ? 1 : value.CompareTo(other.value); }
        public int CompareTo(object obj) { return CompareTo(obj as BigInteger); }
        public bool Equals(BigInteger other) { return !ReferenceEquals(other, null) && value == other.value; }
        public override bool Equals(object obj) { return Equals(obj as BigInteger); }
        public override int GetHashCode() { return value.GetHashCode(); }

        public override string ToString() { return value.ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// Short form for the screen. Digits are grouped by radixCount (3: thousands); symbols[i] names the
        /// i-th group (symbols[0] the units, usually ""). Shows displaySymbolCount groups from the leading
        /// one, the last of them with fractionalPartCount truncated digits (a later group that shows only zeros
        /// is left out), e.g. with ["", "K", "M"], 3, 1, 2: 999 -> "999", 1000 -> "1.00K", 1234 -> "1.23K",
        /// 1234567 -> "1.23M"; with 2 groups: 1234567 -> "1M 234.56K", 1000 -> "1K", 1234 -> "1K 234".
        /// Beyond the last symbol the leading group just grows ("1234.00M").
        /// </summary>
        public string ToString(string[] symbols, int radixCount, int displaySymbolCount, int fractionalPartCount)
        {
            if (symbols == null || symbols.Length == 0 || radixCount <= 0) return ToString();
            BI abs = BI.Abs(value), radix = BI.Pow(10, radixCount);
            int top = Math.Min((abs.ToString().Length - 1) / radixCount, symbols.Length - 1);
            int last = Math.Max(top - Math.Max(displaySymbolCount, 1) + 1, 0);
            StringBuilder sb = new StringBuilder(value.Sign < 0 ? "-" : "");
            for (int g = top; g >= last; g--)
            {
                BI unit = BI.Pow(radix, g), part = abs / unit;
                BI fraction = g == last && g > 0 && fractionalPartCount > 0 ? abs % unit * BI.Pow(10, fractionalPartCount) / unit : -1;
                if (g != top)
                {
                    part %= radix;
                    if (part.IsZero && fraction <= 0) continue;
                    sb.Append(' ');
                }
                sb.Append(part.ToString(CultureInfo.InvariantCulture));
                if (fraction >= 0) sb.Append('.').Append(fraction.ToString(CultureInfo.InvariantCulture).PadLeft(fractionalPartCount, '0'));
                sb.Append(symbols[g]);
            }
            return sb.ToString();
        }
    }
}
