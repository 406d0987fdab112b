// Stand-in for the InspectorMathExpressions library (a source-imported Unity asset): a formula typed in
// the inspector, evaluated over the parameters of the method marked [MathExpressionEvaluator]. Parsing
// and evaluation are the NCalc package's (its built-ins Abs, Min, Max, Pow, Sqrt, Round, Floor, ... ,
// any letter case); the base Constants are PI and E, the base Functions Random(a, b) (a whole number
// from a to b inclusive, by UnityEngine.Random). A formula that does not parse or evaluate logs an
// error (once per formula text) and gives 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MassiveNumber;

namespace InspectorMathExpressions
{
    /// <summary>Marks the method whose parameter names are the formula's variables.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MathExpressionEvaluatorAttribute : Attribute { }

    /// <summary>Named constants, each a delegate read when the formula is evaluated.</summary>
    public class Consts : Dictionary<string, Func<BigDecimal>> { }

    /// <summary>Named functions over the evaluated arguments.</summary>
    public class Funcs : Dictionary<string, Func<BigDecimal[], BigDecimal>> { }

    /// <summary>The formula as a ScriptableObject asset.</summary>
    public abstract class MathExpression<T> : UnityEngine.ScriptableObject where T : MathExpression<T>
    {
        [UnityEngine.SerializeField]
        private string expression;
        private string failed;

        public string Expression { get { return expression; } }

        protected BigDecimal EvaluateMathExpression(params object[] args)
        {
            return MathExpressionEngine.Evaluate(typeof(T), expression, MathExpressionEngine.BaseConstants(), MathExpressionEngine.BaseFunctions(), args, ref failed);
        }
    }

    /// <summary>The formula as a serializable field of a component.</summary>
    [Serializable]
    public abstract class MathExpressionSerialized<T> where T : MathExpressionSerialized<T>
    {
        [UnityEngine.SerializeField]
        private string expression;
        private string failed;

        public string Expression { get { return expression; } set { expression = value; } }

        protected virtual Consts Constants { get { return MathExpressionEngine.BaseConstants(); } }
        protected virtual Funcs Functions { get { return MathExpressionEngine.BaseFunctions(); } }

        protected BigDecimal EvaluateMathExpression(params object[] args)
        {
            return MathExpressionEngine.Evaluate(typeof(T), expression, Constants, Functions, args, ref failed);
        }
    }

    internal static class MathExpressionEngine
    {
        static readonly Dictionary<Type, string[]> variables = new Dictionary<Type, string[]>();

        internal static Consts BaseConstants()
        {
            return new Consts { { "PI", () => Math.PI }, { "E", () => Math.E } };
        }

        internal static Funcs BaseFunctions()
        {
            return new Funcs { { "Random", p => UnityEngine.Random.Range((int)p[0], (int)p[1] + 1) } };
        }

        static string[] Variables(Type owner)
        {
            string[] names;
            if (!variables.TryGetValue(owner, out names))
            {
                MethodInfo method = owner.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.IsDefined(typeof(MathExpressionEvaluatorAttribute), true));
                if (method == null) throw new InvalidOperationException(owner.Name + " has no [MathExpressionEvaluator] method");
                variables[owner] = names = method.GetParameters().Select(p => p.Name).ToArray();
            }
            return names;
        }

        internal static BigDecimal Evaluate(Type owner, string text, Consts consts, Funcs funcs, object[] args, ref string failed)
        {
            string[] names = Variables(owner);
            if (args.Length != names.Length)
                throw new ArgumentException(owner.Name + " evaluates " + names.Length + " arguments, got " + args.Length);
            try
            {
                NCalc.Expression e = new NCalc.Expression(text ?? "", NCalc.ExpressionOptions.IgnoreCaseAtBuiltInFunctions) { CultureInfo = CultureInfo.InvariantCulture };
                if (e.HasErrors()) throw e.Error;
                foreach (KeyValuePair<string, Func<BigDecimal>> c in consts)
                {
                    Func<BigDecimal> get = c.Value;
                    e.DynamicParameters[c.Key] = _ => (double)get();
                }
                for (int i = 0; i < names.Length; i++)
                {
                    e.DynamicParameters.Remove(names[i]);
                    e.Parameters[names[i]] = Convert.ToDouble(args[i], CultureInfo.InvariantCulture);
                }
                foreach (KeyValuePair<string, Func<BigDecimal[], BigDecimal>> f in funcs)
                {
                    Func<BigDecimal[], BigDecimal> call = f.Value;
                    e.Functions[f.Key] = d =>
                    {
                        BigDecimal[] p = new BigDecimal[d.Count];
                        for (int i = 0; i < p.Length; i++) p[i] = ToBigDecimal(d.Evaluate(i));
                        return (double)call(p);
                    };
                }
                BigDecimal result = ToBigDecimal(e.Evaluate());
                failed = null;
                return result;
            }
            catch (Exception ex)
            {
                if (failed != text)
                {
                    failed = text;
                    UnityEngine.Debug.LogError(owner.Name + ": cannot evaluate \"" + text + "\": " + (ex.InnerException ?? ex).Message);
                }
                return BigDecimal.Zero;
            }
        }

        static BigDecimal ToBigDecimal(object v)
        {
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is decimal) return (decimal)v;
            if (v is BigDecimal) return (BigDecimal)v;
            return Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }
    }
}
