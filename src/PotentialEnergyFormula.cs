/*
 * Evaluates an inspector-edited formula over m and h, and adds a constant g and a ClampHeight
 * function to the names the formula may use.
 */
using System;
using System.Linq;

[Serializable]
public class PotentialEnergyFormula : InspectorMathExpressions.MathExpressionSerialized<PotentialEnergyFormula>
{
    [InspectorMathExpressions.MathExpressionEvaluator]
    public float Get(float m, float h)
    {
        var result = EvaluateMathExpression(m, h);
        return (float)result;
    }

    protected override InspectorMathExpressions.Consts Constants
    {
        get
        {
            var consts = base.Constants;
            // g is supplied as a delegate returning 9.8, added to the base set.
            consts.Add("g", () => 9.8);
            return consts;
        }
    }
    protected override InspectorMathExpressions.Funcs Functions
    {
        get
        {
            var funcs = base.Functions;
            // Raises a negative first argument to zero: ClampHeight(-2) gives 0, ClampHeight(5)
            // gives 5.
            funcs.Add("ClampHeight", p => MassiveNumber.BigDecimal.Max(0, p.FirstOrDefault()));
            return funcs;
        }
    }
}
