/*
 * Holds one floor's plant progression and derives its grade, star, power output and upgrade costs
 * from its level. The constructor flattens the per-grade star thresholds into a map from threshold
 * level to (grade, star), which SetData scans in ascending order to place a level. Reset puts the
 * plant at grade 1, level 0 with starting costs, and Upgrade recomputes everything for a new level
 * and saves it through DataController. Costs and output scale with constants read from
 * ConstantValueManager and with the user's bonus rates.
 */
using System.Collections.Generic;
using System.Linq;
using MassiveNumber;
using System;

public class PlantData
{
    /// <summary>
    /// The keys are threshold levels taken from every grade's stars_, and the values are (grade,
    /// star). Two stars with the same threshold make Dictionary.Add throw in the constructor.
    /// </summary>
    private Dictionary<int, KeyValuePair<int, int>> levelConceptDatas;

    private PlantData() {}

    public PlantData(int floor, PlantConceptData plantConceptData, Dictionary<int, GradeConceptData> gradeConceptDatas)
    {
        this.floor = floor;
        // These values are overwritten straight away by Reset at the end of the constructor.
        this.grade = 0;
        this.star = 0;
        this.level = 0;
        this.plantConceptData = plantConceptData;
        this.gradeConceptDatas = gradeConceptDatas;

        levelConceptDatas = new Dictionary<int, KeyValuePair<int, int>>();
        foreach (var grade in this.gradeConceptDatas)
        {
            foreach (var star in grade.Value.stars_)
            {
                levelConceptDatas.Add(star.Value, new KeyValuePair<int, int>(grade.Key, star.Key));
            }
        }

        Reset();
    }

    public int floor { get; private set; }
    public int grade { get; private set; }
    public int star { get; private set; }
    public int level { get; private set; }
    public PlantConceptData plantConceptData { get; private set; }
    public Dictionary<int, GradeConceptData> gradeConceptDatas { get; private set; }
    public int accumulateStar { get; private set; }
    public BigInteger generationPower { get; private set; }
    public BigInteger upgradeSilverCost { get; private set; }
    public BigInteger upgradeSilverCostx10 { get; private set; }
    public BigInteger upgradeSilverCostx50 { get; private set; }
    public float silverCostBonusRate { get; private set; }
    public float generationPowerBonusRate { get; private set; }

    public void Reset()
    {
        grade = 1;
        star = 0;
        level = 0;

        accumulateStar = 0;
        generationPowerBonusRate = 100f;

        generationPower = 0;
        // An exponent of 0 makes the single-upgrade cost equal to the starting cost.
        upgradeSilverCost = (BigInteger)((BigDecimal)plantConceptData.startUpgradeSilverCost_ * (BigDecimal)Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["발전실 강화 비용 수식 상수"], 0));
        // The bulk costs use exponents 9 and 49 and fixed multipliers, the same formulas SetData
        // applies with level 0.
        upgradeSilverCostx10 = (BigInteger)((BigDecimal)plantConceptData.startUpgradeSilverCost_ * (BigDecimal)(Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["10배 적용 발전실 강화 비용 수식 상수"], 9) * 5.7715839197323));
        upgradeSilverCostx50 = (BigInteger)((BigDecimal)plantConceptData.startUpgradeSilverCost_ * (BigDecimal)(Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["50배 적용 발전실 강화 비용 수식 상수"], 49) * 7.65959186));

        silverCostBonusRate = 100f;
    }

    /// <summary>
    /// nextLevel is absolute and is not checked against the current level or any maximum.
    /// </summary>
    public void Upgrade(int nextLevel)
    {
        SetData(nextLevel);

        GenericSingleton<DataController>.instance.SavePlantData(this);
    }

    private void SetData(int nextLevel)
    {
        // Starts from the highest grade and its highest star, so a level beyond every threshold
        // keeps that maximum grade and star.
        int tempGrade = Enumerable.Max(gradeConceptDatas.Keys, key => key);
        int tempStar = Enumerable.Max(gradeConceptDatas[tempGrade].stars_.Keys, key => key);

        var orderedLevelData = from levelData in levelConceptDatas
                              orderby levelData.Key
                              select levelData;

        // The first threshold that is at least nextLevel wins. Example with thresholds 10→(1,0),
        // 20→(1,1), 30→(2,0): levels 15 and 20 give grade 1 star 1, and level 21 gives grade 2
        // star 0.
        foreach (var data in orderedLevelData)
        {
            if (nextLevel <= data.Key)
            {
                tempGrade = data.Value.Key;
                tempStar = data.Value.Value;
                break;
            }
        }

        grade = tempGrade;
        star = tempStar;
        level = nextLevel;

        // Counts stars across grades, treating each earlier grade as having as many stars as the
        // current grade's highest star index plus one. Example: grade 2 star 1, with stars 0 to 2,
        // gives 1*3+1 = 4.
        accumulateStar = (grade - 1) * (Enumerable.Max(gradeConceptDatas[tempGrade].stars_.Keys, key => key) + 1) + star;

        generationPowerBonusRate = 100f;
        generationPowerBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceBasicPowerGenerationBonusRate;
        generationPowerBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceAdvancePowerGenerationBonusRate;

        // Output is start output × level × constant × bonus/100 × 2^accumulateStar, so it doubles
        // with each accumulated star; accumulateStar 4 multiplies it by 16. The factor is computed
        // in double before conversion to BigDecimal.
        generationPower = (BigInteger)((BigDecimal)plantConceptData.startPowerGenerationOutput_ * (BigDecimal)(nextLevel * (float)GenericSingleton<ConstantValueManager>.instance["발전실 발전량 수식 상수"] * (generationPowerBonusRate / 100f) * Math.Pow(2, accumulateStar)));

        silverCostBonusRate = 100f;
        silverCostBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceAdvanceSilverCostReduceBonusRate;


        // The single-upgrade cost grows geometrically with the level: start cost × constant^level
        // × silverCostBonusRate/100.
        upgradeSilverCost = (BigInteger)((BigDecimal)plantConceptData.startUpgradeSilverCost_ * (BigDecimal)Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["발전실 강화 비용 수식 상수"], nextLevel) * (BigDecimal)(silverCostBonusRate / 100f));
        // The bulk costs use exponents level+9 and level+49 with the same fixed multipliers as
        // Reset, scaled by the same bonus rate.
        upgradeSilverCostx10 = (BigInteger)((BigDecimal)plantConceptData.startUpgradeSilverCost_ * (BigDecimal)(Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["10배 적용 발전실 강화 비용 수식 상수"], nextLevel + 9) * 5.7715839197323) * (BigDecimal)(silverCostBonusRate / 100f));
        upgradeSilverCostx50 = (BigInteger)((BigDecimal)plantConceptData.startUpgradeSilverCost_ * (BigDecimal)(Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["50배 적용 발전실 강화 비용 수식 상수"], nextLevel + 49) * 7.65959186) * (BigDecimal)(silverCostBonusRate / 100f));
    }
}
