/*
 * Once at Start, logs the formula text followed by its value for the three inspector-set
 * arguments.
 */
using UnityEngine;
using UnityEngine.UI;

public class FieldFormulaUsageSample : MonoBehaviour
{
    public SampleFieldFormula f;
    public float arg1;
    public int arg2;
    public double arg3;

    void Start()
    {
        Debug.Log(f.Expression + "= " + f.Get(arg1, arg2, arg3));
    }
}
