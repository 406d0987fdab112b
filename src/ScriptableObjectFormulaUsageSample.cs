/*
 * Same logging sample as the field version, but the formula derives from MathExpression rather
 * than MathExpressionSerialized and is referenced through field f.
 */
using UnityEngine;
using UnityEngine.UI;

public class SampleFormula : InspectorMathExpressions.MathExpression<SampleFormula>
{
    [InspectorMathExpressions.MathExpressionEvaluator]
    public int Get(float argument1, int argument2, double argument3)
    {
        // Arguments go to the evaluator in parameter order, and the value is narrowed to int.
        var result = EvaluateMathExpression(argument1, argument2, argument3);
        return (int)result;
    }
}

public class ScriptableObjectFormulaUsageSample : MonoBehaviour
{
    public SampleFormula f;
    public float arg1;
    public int arg2;
    public double arg3;

    void Start()
    {
        Debug.Log(f.Expression + "= " + f.Get(arg1, arg2, arg3));
    }
}
