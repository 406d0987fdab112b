/*
 * Wraps an inspector-edited formula over m and c, and returns its value as a float.
 */
using System;

[Serializable]
public class EnergyFormula : InspectorMathExpressions.MathExpressionSerialized<EnergyFormula>
{
    [InspectorMathExpressions.MathExpressionEvaluator]
    public float Get(float m, float c)
    {
        var result = EvaluateMathExpression(m, c);
        return (float)result;
    }
}
