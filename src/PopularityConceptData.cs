/*
 * Serializable popularity step record: number, name, two BigInteger amounts and an integer gold
 * value.
 */
using System;
using MassiveNumber;

[Serializable]
public class PopularityConceptData
{
    public int          number_ { get; set; }
    public string       name_ { get; set; }
    public BigInteger   knowhow_ { get; set; }
    public BigInteger   silverBonusPerSecond_ { get; set; }
    public int          gold_ { get; set; }
}
