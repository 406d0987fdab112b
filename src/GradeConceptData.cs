/*
 * Serializable grade record: a number, a name, a stars_ int-to-int map and a float rate.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GradeConceptData
{
    public int grade_ { get; set; }
    public string name_ { get; set; }
    public Dictionary<int, int> stars_ { get; set; }
    public float knowHowRate_ { get; set; }
}
