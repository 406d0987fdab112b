/*
 * Two serializable records: one describes a part-timer by number, start level, four integer stats,
 * names and image paths, and the other holds per-level experience and rate values.
 */
using System;

[Serializable]
public class PartTimerConceptData
{
    /// <summary>
    /// ConditionChecker's Duplicated executor groups part-timers by this value to count duplicates.
    /// </summary>
    public int  number_ { get; set; }
    public int  startLevel_ { get; set; }
    public int  agility_ { get; set; }
    public int  charm_ { get; set; }
    public int  luck_ { get; set; }
    public int  skill_ { get; set; }
    public string koreanName_ { get; set; }
    /// <summary>
    /// Compared against the "name" argument in ConditionChecker's executors.
    /// </summary>
    public string englishName_ { get; set; }
    public string icon_ { get; set; }
    public string image_ { get; set; }
    public float pickUpRate_ { get; set; }
}

[Serializable]
public class PartTimerLevelConceptData
{
    public int  level_ { get; set; }
    public float ratio_ { get; set; }
    public long maximumExperience_ { get; set; }
    public long needExperience_ { get; set; }
    public float pickUpWithAdsRate_ { get; set; }
    public float pickUpWithGoldRate_ { get; set; }
    public float speedReductionRate_ { get; set; }
    public float gainGrowthRate_ { get; set; }
}
