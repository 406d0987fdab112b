/*
 * When OnRoll is invoked, evaluates the inspector-edited formula with argument 0 and writes the
 * result as an integer into the result Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceRoll : MonoBehaviour
{
    [SerializeField]
    private DiceRollFormula formula;

    [SerializeField]
    private Text result;

    public void OnRoll()
    {
        result.text = formula.Get(0).ToString();
    }
}

[System.Serializable]
public class DiceRollFormula : InspectorMathExpressions.MathExpressionSerialized<DiceRollFormula>
{
    [InspectorMathExpressions.MathExpressionEvaluator]
    public int Get(int x)
    {
        var result = EvaluateMathExpression(x);
        // The formula's value is narrowed to int before it is shown.
        return (int)result;
    }
}
