/*
 * Formula over a float, an int and a double; Get evaluates them in that order and narrows the
 * result to int.
 */
using System;

[Serializable]
public class SampleFieldFormula : InspectorMathExpressions.MathExpressionSerialized<SampleFieldFormula>
{
    [InspectorMathExpressions.MathExpressionEvaluator]
    public int Get(float p0, int p1, double p2)
    {
        var result = EvaluateMathExpression(p0,p1,p2);
        return (int)result;
    }
}
