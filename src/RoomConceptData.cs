/*
 * Serializable per-floor room record: starting silver income and its frequency, power consumption,
 * upgrade cost, an order limit, order frequency and rates, and BigInteger per-order outputs.
 */
using System;
using MassiveNumber;

[Serializable]
public class RoomConceptData
{
    public int          floor_ { get; set; }
    public BigInteger   startSilverIncome_ { get; set; }
    public float        startSilverIncomeFrequency_ { get; set; }
    public BigInteger   startConsumePower_ { get; set; }
    public BigInteger   startUpgradeSilverCost_ { get; set; }
    public int          maximumOrderCount_ { get; set; }
    public float        orderOutputFrequency_ { get; set; }
    public float        orderOutputRate_ { get; set; }
    public float        silverOutputRatePerOrder_ { get; set; }
    public BigInteger   goldOutputPerOrder_ { get; set; }
    public BigInteger   ideaOutputPerOrder_ { get; set; }
}
