/*
 * Inspector-edited formula over m and v, evaluated by Get and narrowed to float for callers.
 */
using System;

[Serializable]
public class KineticEnergyFormula : InspectorMathExpressions.MathExpressionSerialized<KineticEnergyFormula>
{
    [InspectorMathExpressions.MathExpressionEvaluator]
    public float Get(float m, float v)
    {
        var result = EvaluateMathExpression(m, v);
        return (float)result;
    }
}
