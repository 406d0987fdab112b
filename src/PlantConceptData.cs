/*
 * Serializable per-floor record holding a starting power output and an upgrade silver cost as
 * BigInteger.
 */
using System;
using MassiveNumber;

[Serializable]
public class PlantConceptData
{
    public int          floor_ { get; set; }
    public BigInteger   startPowerGenerationOutput_ { get; set; }
    public BigInteger   startUpgradeSilverCost_ { get; set; }
}
