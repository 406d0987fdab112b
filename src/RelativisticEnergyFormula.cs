/*
 * Inspector-edited formula over m, c and v; Get passes them to the evaluator in parameter order
 * and returns a float.
 */
using System;

[Serializable]
public class RelativisticEnergyFormula : InspectorMathExpressions.MathExpressionSerialized<RelativisticEnergyFormula>
{
    [InspectorMathExpressions.MathExpressionEvaluator]
    public float Get(float m, float c, float v)
    {
        var result = EvaluateMathExpression(m, c, v);
        return (float)result;
    }
}
