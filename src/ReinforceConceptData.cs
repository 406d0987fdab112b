/*
 * Serializable reinforcement entry identified by category, order and step, with display text, an
 * effect name and value, and BigInteger amounts.
 */
using System;
using MassiveNumber;

[Serializable]
public class ReinforceConceptData
{
    public int          category_ { get; set; }
    public int          order_ { get; set; }
    public int          step_ { get; set; }
    public string       title_ { get; set; }
    public string       description_ { get; set; }
    public string       effect_ { get; set; }
    public float        effectValue_ { get; set; }
    public BigInteger   purchaseAmount_ { get; set; }
    public BigInteger   enableAmount_ { get; set; }
}
