/*
 * Holds the player's saved state: room and power-plant data keyed by floor, hired part-timers
 * keyed by string id, part-timer concept tables, currency totals, lifetime counters, marketing and
 * reinforcement bonus rates, and purchase counts. Other members read collections that InitData
 * fills, so InitData runs first. With loadData true it builds the room, plant and part-timer
 * tables from CSV resources and writes a default under the "play" section of CloudPlayerPrefs for
 * each listed key not yet stored; with loadData false it resets rooms, plants, hired part-timers,
 * silver and power instead. Both branches then read the values back into the properties, reload
 * room and plant data through DataController, place saved part-timers into room slots and refresh
 * the on-screen totals. After that, most Add and Set methods change the in-memory value and write
 * it back under its key at once, and the currency methods also redraw the matching Text elements
 * held by GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Linq;
using MassiveNumber;

/// <summary>
/// 유저 데이터.
/// </summary>
[Serializable]
public class UserData
{
    
    #region Private Var
    
    /// <summary>
    /// Room data keyed by floor number, filled from the RoomConcept table in InitData; GetRoomData,
    /// the star and grade counts, the power totals and part-timer placement all read it.
    /// </summary>
    private Dictionary<int, RoomData> rooms = new Dictionary<int, RoomData>(); // 방.
    /// <summary>
    /// Power-plant data keyed by the floor parsed from the PlantConcept table; UpdateTotalFreePower
    /// sums each entry's generationPower into the power totals.
    /// </summary>
    private Dictionary<int, PlantData> plants = new Dictionary<int, PlantData>(); // 발전실.
    /// <summary>
    /// Hired part-timers keyed by each PartTimerData's key; AddPartTimer and RemovePartTimer keep
    /// it in step with DataController's stored copies, and InitData rebuilds it from
    /// DataController's stored keys.
    /// </summary>
    private Dictionary<string, PartTimerData> partTimers = new Dictionary<string, PartTimerData>(); // 알바.

    /// <summary>
    /// The three marketing rates are stored with SetFloat and GetFloat, unlike most other values
    /// here, which are kept as strings and parsed on load.
    /// </summary>
    private const string marketingAdsBonusRateKey = "buffAdsRate";
    private const string marketingIdeaBonusRateKey = "buffIdeaRate";
    private const string marketingGoldBonusRateKey = "buffGoldRate";
    /// <summary>
    /// Prefix for one key per popularity row; the row's No is appended, so row 3 uses this text
    /// followed by "3".
    /// </summary>
    private const string popularityRewardKey = "userData_popularityReward";
    private const string popularityRewardSilverBonusPerSecondKey = "userData_popularityRewardSilverBonusPerSecond";
    private const string lastAttendanceDateKey = "userData_lastAttendanceDate";
    /// <summary>
    /// Read only in InitData, where a value found under this key is carried over into
    /// totalGainGoldKey and the key is then deleted.
    /// </summary>
    private const string totalGoldKey = "userData_totalGold";
    private const string totalGainGoldKey = "userData_totalGainGold";
    private const string totalInAppGoldKey = "userData_totalInAppGold";
    private const string maximumInAppGoldKey = "userData_maximumInAppGold";
    private const string totalSilverKey = "userData_totalSilver";
    private const string totalGenerationPowerKey = "userData_totalGenerationPower";
    private const string totalConsumptionPowerKey = "userData_totalConsumptionPower";
    private const string totalIdeaKey = "userData_totalIdea";
    private const string totalKnowhowKey = "userData_totalKnowhow";
    private const string totalSolvedOrderKey = "userData_totalSolvedOrder";
    private const string totalHiredPartTimerCountKey = "userData_totalHiredPartTimerCount";
    private const string totalExpansionCountKey = "userData_totalExpansionCount";
    private const string maximumBuyRoomFloorKey = "userData_maximumBuyRoomFloor";
    private const string totalUpgradeRoomGradeCountKey = "userData_totalUpgradeRoomGradeCount";
    private const string cumulativeAttendanceCountKey = "userData_cumulativeAttendanceCount";
    private const string totalFiredPartTimerCountKey = "userData_totalFiredPartTimerCount";
    private const string totalWatchingAdCountKey = "userData_totalWatchingAdCount";
    private const string reinforceBasicPartTimerProcessingSpeedPerOrderBonusRateKey = "userData_reinforceBasicPartTimerProcessingSpeedPerOrderBonusRate";
    private const string reinforceBasicSilverIncomeBonusRateKey = "userData_reinforceBasicSilverIncomeBonusRate";
    private const string reinforceBasicPowerGenerationBonusRateKey = "userData_reinforceBasicPowerGenerationBonusRate";
    /// <summary>
    /// Prefix only: the room floor number is appended, giving one stored rate per floor, so floor 4
    /// adds "4" after the trailing underscore.
    /// </summary>
    private const string reinforceBasicFloorSilverIncomeBonusRateKey = "userData_reinforceBasicFloorSilverIncomeBonusRate_";
    private const string reinforceAdvanceSilverIncomeBonusRateKey = "userData_reinforceAdvanceSilverIncomeBonusRate";
    private const string reinforceAdvancePowerGenerationBonusRateKey = "userData_reinforceAdvancePowerGenerationBonusRate";
    private const string reinforceAdvanceAdditionalPartTimerSlotCountKey = "userData_reinforceAdvanceAdditionalPartTimerSlotCount";
    private const string reinforceAdvanceOrderOutputRateDecreaseBonusRateKey = "userData_reinforceAdvanceOrderOutputRateDecreaseBonusRate";
    private const string reinforceAdvanceOrderOutputRateIncreaseBonusRateKey = "userData_reinforceAdvanceOrderOutputRateIncreaseBonusRate";
    /// <summary>
    /// The stored key text spells "Frequence" while the property spells "Frequency"; changing the
    /// text would stop saved values from being found.
    /// </summary>
    private const string reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRateKey = "userData_reinforceAdvanceSilverIncomeFrequenceDecreaseBonusRate";
    private const string reinforceAdvanceSilverCostReduceBonusRateKey = "userData_reinforceAdvanceSilverCostReduceBonusRate";
    private const string reinforceAdvanceBreakIncomeRateIncreaseBonusRateKey = "userData_reinforceAdvanceBreakIncomeRateIncreaseBonusRate";
    /// <summary>
    /// Prefix for purchase counts; each PurchaseConcept ID is appended to form the key read and
    /// written by InitData and Purchase.
    /// </summary>
    private const string purchaseCountKeyPrefix = "userData_purchaseCount_";
    
    #endregion
    
    #region Public Var

    /// <summary>
    /// Filled from the PartTimerConcept table keyed by its No column; Dictionary.Add throws on a
    /// repeated No, so each row needs a distinct one.
    /// </summary>
    public Dictionary<int, PartTimerConceptData> partTimerConcepts { get; private set; } = new Dictionary<int, PartTimerConceptData>(); // 알바 컨셉.
    /// <summary>
    /// Keyed by the Level column of PartTimerLevelConcept; its rate columns are kept multiplied by
    /// 100, so 0.05 in the table becomes 5.
    /// </summary>
    public Dictionary<int, PartTimerLevelConceptData> partTimerLevelConcepts { get; private set; } = new Dictionary<int, PartTimerLevelConceptData>(); // 알바 레벨 컨셉.
    /// <summary>
    /// Set only in UpdatePartTimerSlotCount from the "직원 슬롯" constant plus
    /// reinforceAdvanceAdditionalPartTimerSlotCount; nothing here clamps it to
    /// partTimerMaximumSlotCount.
    /// </summary>
    public int partTimerSlotCount { get; private set; } // 초기 슬롯 개수 + 확장 슬롯 추가 개수.
    public int partTimerMaximumSlotCount { get; private set; } // 슬롯 최대 개수.
    /// <summary>
    /// achievements and reinforces are created with the instance, but their own InitData runs only
    /// on the loadData branch of InitData.
    /// </summary>
    public AchievementsData achievements { get; private set; } = new AchievementsData(); // 업적.
    public ReinforceData reinforces { get; private set; } = new ReinforceData(); // 강화.

    // 확장 여부.
    public bool isExpansion;

    // 홍보 광고보기 보너스율.
    public float marketingAdsBonusRate { get; private set; }
    // 홍보 노하우보기 보너스율.
    public float marketingIdeaBonusRate { get; private set; }
    // 홍보 골드 보너스율.
    public float marketingGoldBonusRate { get; private set; }
    // 홍보 전체 보너스율.
    public float marketingAllBonusRate { get; private set; }

    // 방제 광고보기 시간.
    public DateTime officeAdsTime;
    // 홍보 광고보기 시간.
    public DateTime marketingAdsTime;
    // 홍보 노하우보기 시간.
    public DateTime marketingIdeaTime;
    // 홍보 골드 시간.
    public DateTime marketingGoldTime;
    // 구매 광고보기 시간.
    public DateTime purchaseAdsTime;
    // 슈퍼 보너스 시간.
    public DateTime superBonusTime;

    // 슈퍼 보너스율.
    public float superBonusRate { get; private set; }

    /// <summary>
    /// Read from text in InitData and written back as text by
    /// SetPopularityRewardSilverBonusPerSecond; the load branch seeds "0" when nothing is stored.
    /// </summary>
    public BigInteger popularityRewardSilverBonusPerSecond { get; private set; } // 인기 보상 초당 은화 보너스.
    /// <summary>
    /// Stored as text and parsed with int.Parse; the load branch seeds "0" when no value exists.
    /// </summary>
    public int lastAttendanceDate { get; private set; } // 마지막으로 출석한 날짜 (초).
    /// <summary>
    /// Status per popularity row number. The load branch seeds 2 for rows with no stored value,
    /// while reading falls back to 0 for a row without a key; GetPopularityReward throws for a
    /// number not in the table.
    /// </summary>
    private Dictionary<int, int> popularityReward = new Dictionary<int, int>(); // 인기 보상 획득 여부.
    /// <summary>
    /// Never stored; UpdateTotalGold recomputes it as totalGainGold + totalInAppGold.
    /// </summary>
    public BigInteger totalGold { get; private set; } // 총 보유 금화.
    public BigInteger totalGainGold { get; private set; } // 총 획득 금화.
    /// <summary>
    /// Raised by in-app grants and lowered when spending exceeds totalGainGold; AddTotalGold holds
    /// both rules.
    /// </summary>
    public BigInteger totalInAppGold { get; private set; } // 인 앱 구매로 얻은 금화.
    /// <summary>
    /// AddTotalGold adds in-app amounts here and leaves this value untouched when gold is spent.
    /// </summary>
    public BigInteger maximumInAppGold { get; private set; } // 인 앱 구매로 얻은 금화 최대치.
    public BigInteger totalSilver { get; private set; } // 총 보유 은화.
    public BigInteger totalGenerationPower { get; private set; } // 총 발전량.
    public BigInteger totalConsumptionPower { get; private set; } // 총 소모 전력.
    /// <summary>
    /// Not stored; derived as totalGenerationPower minus totalConsumptionPower in InitData and
    /// UpdateTotalFreePower, and the display code handles zero and negative results.
    /// </summary>
    public BigInteger totalFreePower { get; private set; } // 총 여유 전력.
    public BigInteger totalIdea { get; private set; } // 총 보유 아이디어.
    public BigInteger totalKnowhow { get; private set; } // 총 보유 노하우.
    public int totalSolvedOrder { get; private set; } // 총 해결한 업무.
    public int totalHiredPartTimerCount { get; private set; } // 총 고용한 알바생 수.
    public int totalExpansionCount { get; private set; } // 총 확장한 횟수.
    public int maximumBuyRoomFloor { get; private set; } // 가장 높이 구매한 방번호.
    public int totalUpgradeRoomGradeCount { get; private set; } // 총 방 등급 증가 횟수.
    public int cumulativeAttendanceCount { get; private set; } // 누적 출석 횟수.
    public int totalFiredPartTimerCount { get; private set; } // 총 해고된 알바생 수.
    public int totalWatchingAdCount { get; private set; } // 총 광고 시청 수.
    public float reinforceBasicPartTimerProcessingSpeedPerOrderBonusRate { get; private set; } // 업무당 직원 처리 속도 증가.
    public float reinforceBasicSilverIncomeBonusRate { get; private set; } // 은화 수입량 증가.
    public float reinforceBasicPowerGenerationBonusRate { get; private set; } // 발전량 증가.
    /// <summary>
    /// Floor-to-rate map rebuilt in InitData for each floor in rooms;
    /// SetReinforceBasicFloorSilverIncomeBonusRate adds a floor entry if it is missing.
    /// </summary>
    public Dictionary<int, float> reinforceBasicFloorSilverIncomeBonusRate { get; private set; } // 층 수입량 증가.
    public float reinforceAdvanceSilverIncomeBonusRate { get; private set; } // 은화 수입량 증가.
    public float reinforceAdvancePowerGenerationBonusRate { get; private set; } // 발전량 증가.
    public int reinforceAdvanceAdditionalPartTimerSlotCount { get; private set; } // 직원 슬롯 수 증가.
    public float reinforceAdvanceOrderOutputRateDecreaseBonusRate { get; private set; } // 업무 발생 확률 감소.
    public float reinforceAdvanceOrderOutputRateIncreaseBonusRate { get; private set; } // 업무 발생 확률 증가.
    public float reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRate { get; private set; } // 은화 수입 빈도 감소.
    public float reinforceAdvanceSilverCostReduceBonusRate { get; private set; } // 은화 소모량 감소.
    public float reinforceAdvanceBreakIncomeRateIncreaseBonusRate { get; private set; } // 쉬는 시간 수입 증가율 증가.
    /// <summary>
    /// Keyed by PurchaseConcept ID; Purchase ignores keys that are not already here.
    /// </summary>
    public Dictionary<string, int> purchaseCount { get; private set; } = new Dictionary<string, int>(); // 구매 횟수.
    
    #endregion

    #region Private Func
        
    /// <summary>
    /// 데이터 초기화.
    /// </summary>
    /// <param name="loadData">데이터 불러오기.</param>
    public void InitData(bool loadData = true)
    {
        // 처음 시작한 게 아니면 이전 데이터를 가져옴.
        if (loadData)
        {
            // 별 컨셉 데이터 받아오기.
            Dictionary<int, GradeConceptData> gradeConcepts = new Dictionary<int, GradeConceptData>();
            // Grade rows load first because every room and plant constructor below receives
            // gradeConcepts. All tables are read from Resources with code page 949, and float
            // columns are parsed with the invariant culture so a decimal point reads the same on
            // any device locale.
            fgCSVReader.LoadFromResourceFile("Data/GradeConcept", Encoding.GetEncoding(949), items =>
            {
                // Blank integer and float cells are replaced with "0" before parsing, while the
                // star name is kept as read; knowHowRate_ is scaled by 100, so 0.25 becomes 25.
                GradeConceptData gradeData = new GradeConceptData
                {
                    grade_ = int.Parse(string.IsNullOrEmpty(items["등급"]) ? "0" : items["등급"]),
                    name_ = items["별"],
                    stars_ = new Func<Dictionary<int, int>>(() =>
                    {
                        Dictionary<int, int> result = new Dictionary<int, int>();

                        // Numbered columns "0", "1", "2" and on are read in order until the first
                        // missing header; with headers 0 to 4 this yields five entries keyed 0 to
                        // 4, and a blank cell becomes 0.
                        for (int i = 0; items.ContainsKey(string.Empty + i); ++i)
                            result.Add(i, int.Parse(string.IsNullOrEmpty(items[string.Empty + i]) ? "0" : items[string.Empty + i]));

                        return result;
                    })(), // 별 당 업무 보상.
                    knowHowRate_ = float.Parse( // 업무 보상 노하우 배율(%).
                        string.IsNullOrEmpty(items["노하우배율"]) ? "0" : items["노하우배율"], CultureInfo.InvariantCulture) * 100f
                };

                // Add throws if two rows share a grade, which includes two rows with a blank
                // grade, since both parse to 0.
                gradeConcepts.Add(gradeData.grade_, gradeData);
            });
            
            // 방 컨셉 데이터 받아오기.
            fgCSVReader.LoadFromResourceFile("Data/RoomConcept", Encoding.GetEncoding(949), items =>
            {
                // The BigInteger columns have no blank-cell fallback, unlike the int and float
                // columns. orderOutputRate_ is scaled by 100 (0.3 becomes 30), while
                // silverOutputRatePerOrder_ is kept as read.
                RoomConceptData roomConcept = new RoomConceptData
                {
                    floor_ = int.Parse(string.IsNullOrEmpty(items["Floor"]) ? "0" : items["Floor"]),
                    startSilverIncome_ = BigInteger.Parse(items["매장수입(개)"]), // 1층 수입(개/t).
                    startSilverIncomeFrequency_ = float.Parse(
                        string.IsNullOrEmpty(items["수입빈도(초)"]) ? "0" : items["수입빈도(초)"], CultureInfo.InvariantCulture), // 수입 빈도(초).
                    startConsumePower_ = BigInteger.Parse(items["소모전력(전력)"]), // 1층 소모 전력.
                    startUpgradeSilverCost_ = BigInteger.Parse(items["강화비용(개)"]), // 강화 비용(개).
                    maximumOrderCount_ = int.Parse(
                        string.IsNullOrEmpty(items["업무발생한계(개)"]) ? "0" : items["업무발생한계(개)"]), // 업무 발생 한계(개).
                    orderOutputFrequency_ = float.Parse( // 업무 발생 빈도(초).
                        string.IsNullOrEmpty(items["업무발생빈도(초)"]) ? "0" : items["업무발생빈도(초)"], CultureInfo.InvariantCulture),
                    orderOutputRate_ = float.Parse( // 업무 발생 확률(%).
                        string.IsNullOrEmpty(items["업무발생확률"]) ? "0" : items["업무발생확률"], CultureInfo.InvariantCulture) * 100f,
                    silverOutputRatePerOrder_ = float.Parse( // 하루 업무 보상 금액 = 하루 수입량 * 100 / (하루 빈도 * 배율(%)).
                        string.IsNullOrEmpty(items["업무보상배율(은화,%)"]) ? "0" : items["업무보상배율(은화,%)"], CultureInfo.InvariantCulture),
                    goldOutputPerOrder_ = BigInteger.Parse(items["업무보상(금화)"]), // 금화 업무당 획득량.
                    ideaOutputPerOrder_ = BigInteger.Parse(items["업무보상(아이디어)"]) // 아이디어 업무당 획득량.
                };

                // Every room row gets a RoomData here, bought or not; bought floors are told apart
                // later by level above 0.
                RoomData newRoom = new RoomData(roomConcept.floor_, roomConcept, gradeConcepts);
                // Add throws if two rows parse to the same floor; the keys of this dictionary also
                // drive the per-floor bonus keys seeded further down.
                rooms.Add(roomConcept.floor_, newRoom);
            });
            
            // 발전실 컨셉 데이터 받아오기.
            fgCSVReader.LoadFromResourceFile("Data/PlantConcept", Encoding.GetEncoding(949), items =>
            {
                // The floor cell's first character is dropped before parsing, so a cell of one
                // prefix character followed by 3 gives floor 3.
                PlantConceptData plantConcept = new PlantConceptData
                {
                    floor_ = int.Parse(items["층"].Substring(1)),
                    startPowerGenerationOutput_ = BigInteger.Parse(items["발전량"]),
                    startUpgradeSilverCost_ = BigInteger.Parse(items["발전실오픈비용"])
                };
    
                PlantData newPlant = new PlantData(plantConcept.floor_, plantConcept, gradeConcepts);
                // Keyed by the parsed floor; a repeated floor makes Add throw.
                plants.Add(plantConcept.floor_, newPlant);
            });

            // 직원 레벨 컨셉 받아옴.
            fgCSVReader.LoadFromResourceFile("Data/PartTimerLevelConcept", Encoding.GetEncoding(949), items =>
            {
                // Each rate column is multiplied by 100, turning fractions into percentages so
                // 0.15 becomes 15; the experience columns are parsed as long.
                PartTimerLevelConceptData concept = new PartTimerLevelConceptData()
                {
                    level_ = int.Parse(string.IsNullOrEmpty(items["Level"]) ? "0" : items["Level"]),
                    ratio_ = float.Parse(string.IsNullOrEmpty(items["Ratio"]) ? "0" : items["Ratio"], CultureInfo.InvariantCulture) * 100f,
                    maximumExperience_ = long.Parse(string.IsNullOrEmpty(items["Exp_Max"]) ? "0" : items["Exp_Max"]),
                    needExperience_ = long.Parse(string.IsNullOrEmpty(items["Exp_Needs"]) ? "0" : items["Exp_Needs"]),
                    pickUpWithAdsRate_ = float.Parse(string.IsNullOrEmpty(items["광고보고뽑기추첨확률"]) ? "0" : items["광고보고뽑기추첨확률"], CultureInfo.InvariantCulture) * 100f,
                    pickUpWithGoldRate_ = float.Parse(string.IsNullOrEmpty(items["금화로뽑기추첨확률"]) ? "0" : items["금화로뽑기추첨확률"], CultureInfo.InvariantCulture) * 100f,
                    speedReductionRate_ = float.Parse(string.IsNullOrEmpty(items["속도감소율"]) ? "0" : items["속도감소율"], CultureInfo.InvariantCulture) * 100f,
                    gainGrowthRate_ = float.Parse(string.IsNullOrEmpty(items["비율성장률"]) ? "0" : items["비율성장률"], CultureInfo.InvariantCulture) * 100f
                };
                
                // A repeated Level makes Add throw.
                partTimerLevelConcepts.Add(concept.level_, concept);
            });
            
            // 직원 컨셉 받아옴.
            fgCSVReader.LoadFromResourceFile("Data/PartTimerConcept", Encoding.GetEncoding(949), items =>
            {
                // Names and image names are kept as raw strings; pickUpRate_ is scaled by 100 like
                // the level rates.
                PartTimerConceptData concept = new PartTimerConceptData()
                {
                    number_ = int.Parse(string.IsNullOrEmpty(items["No"]) ? "0" : items["No"]),
                    startLevel_ = int.Parse(string.IsNullOrEmpty(items["Level"]) ? "0" : items["Level"]),
                    agility_ = int.Parse(string.IsNullOrEmpty(items["민첩성"]) ? "0" : items["민첩성"]),
                    charm_ = int.Parse(string.IsNullOrEmpty(items["매력"]) ? "0" : items["매력"]),
                    luck_ = int.Parse(string.IsNullOrEmpty(items["행운"]) ? "0" : items["행운"]),
                    skill_ = int.Parse(string.IsNullOrEmpty(items["숙련도"]) ? "0" : items["숙련도"]),
                    koreanName_ = items["이름"],
                    englishName_ = items["영문 이름"],
                    icon_ = items["작은 이미지명"],
                    image_ = items["큰 이미지명"],
                    pickUpRate_ = float.Parse(string.IsNullOrEmpty(items["뽑기 확률"]) ? "0" : items["뽑기 확률"], CultureInfo.InvariantCulture) * 100f
                };
                
                partTimerConcepts.Add(concept.number_, concept);
            });
            
            // 시간.
            if (!CloudPlayerPrefs.HasKey("play", "officeAdsTime"))
                CloudPlayerPrefs.SetString("play", "officeAdsTime", DateTime.MinValue.ToString());
            // These ad and marketing time keys are seeded with DateTime.MinValue as text when
            // missing, so the DateTime.Parse calls after this branch turn a never-used timer into
            // DateTime.MinValue.
            if (!CloudPlayerPrefs.HasKey("play", "marketingAdsTime"))
                CloudPlayerPrefs.SetString("play", "marketingAdsTime", DateTime.MinValue.ToString());
            if (!CloudPlayerPrefs.HasKey("play", "marketingIdeaTime"))
                CloudPlayerPrefs.SetString("play", "marketingIdeaTime", DateTime.MinValue.ToString());
            if (!CloudPlayerPrefs.HasKey("play", "marketingGoldTime"))
                CloudPlayerPrefs.SetString("play", "marketingGoldTime", DateTime.MinValue.ToString());
            if (!CloudPlayerPrefs.HasKey("play", "purchaseAdsTime"))
                CloudPlayerPrefs.SetString("play", "purchaseAdsTime", DateTime.MinValue.ToString());
            
            // 각종 보유율.
            if (!CloudPlayerPrefs.HasKey("play", marketingAdsBonusRateKey))
                CloudPlayerPrefs.SetFloat("play", marketingAdsBonusRateKey, 1f);
            // Missing marketing rates default to 1, the neutral factor in the
            // marketingAllBonusRate product.
            if (!CloudPlayerPrefs.HasKey("play", marketingIdeaBonusRateKey))
                CloudPlayerPrefs.SetFloat("play", marketingIdeaBonusRateKey, 1f);
            if (!CloudPlayerPrefs.HasKey("play", marketingGoldBonusRateKey))
                CloudPlayerPrefs.SetFloat("play", marketingGoldBonusRateKey, 1f);
            
            // 인기 보상.
            fgCSVReader.LoadFromResourceFile("Data/PopularityConcept", Encoding.GetEncoding(949), items =>
            {
                // No has no blank fallback in this pass, so it must hold an integer; only rows
                // without a stored status get the starting value 2, and saved statuses are kept.
                int number = int.Parse(items["No"]);
                if (!CloudPlayerPrefs.HasKey("play", popularityRewardKey + number.ToString()))
                    CloudPlayerPrefs.SetInt("play", popularityRewardKey + number.ToString(), 2);
            });
            // Here and in each check that follows, a key reading as the empty default gets its
            // starting value; values already stored are left alone.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", popularityRewardSilverBonusPerSecondKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", popularityRewardSilverBonusPerSecondKey, "0");
            
            // 출선 날짜.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", lastAttendanceDateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", lastAttendanceDateKey, "0");
            
            // 금화.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalGainGoldKey, string.Empty)))
            {
                // 하위 버젼 지원.
                if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalGoldKey, string.Empty)))
                {
                    // Neither the new nor the old gold key holds a value, so the gained total
                    // starts at the "시작 금화" constant.
                    CloudPlayerPrefs.SetString("play", totalGainGoldKey, GenericSingleton<ConstantValueManager>.instance["시작 금화"].ToBigInteger().ToString());
                }
                // 하위 버젼 적용.
                else
                {
                    // A value under totalGoldKey is copied as-is into totalGainGoldKey and the old
                    // key removed, so later loads take the first branch and skip this step.
                    CloudPlayerPrefs.SetString("play", totalGainGoldKey, CloudPlayerPrefs.GetString("play", totalGoldKey, string.Empty));
                    CloudPlayerPrefs.DeleteKey("play", totalGoldKey);
                }
            }
            // In-app totals start at zero rather than a constant, so all starting gold counts as
            // gained gold.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalInAppGoldKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalInAppGoldKey, "0");
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", maximumInAppGoldKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", maximumInAppGoldKey, "0");
            
            // 은화.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalSilverKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalSilverKey, GenericSingleton<ConstantValueManager>.instance["시작 은화"].ToBigInteger().ToString());
            
            // 발전량.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalGenerationPowerKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalGenerationPowerKey, GenericSingleton<ConstantValueManager>.instance["시작 전력"].ToBigInteger().ToString());
            
            // 소모전력.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalConsumptionPowerKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalConsumptionPowerKey, "0");

            // 아이디어.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalIdeaKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalIdeaKey, GenericSingleton<ConstantValueManager>.instance["시작 아이디어"].ToBigInteger().ToString());
            
            // 노하우.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalKnowhowKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalKnowhowKey, GenericSingleton<ConstantValueManager>.instance["시작 노하우"].ToBigInteger().ToString());
            
            // 해결한 업무 횟수.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalSolvedOrderKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalSolvedOrderKey, "0");
            
            // 고용된 알바생 수.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalHiredPartTimerCountKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalHiredPartTimerCountKey, "0");            
            
            // 확장 횟수.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalExpansionCountKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalExpansionCountKey, "0");
            
            // 가장 높이 구매한 방 층.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", maximumBuyRoomFloorKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", maximumBuyRoomFloorKey, "0");
            
            // 방 등급 강화 횟수.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalUpgradeRoomGradeCountKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalUpgradeRoomGradeCountKey, "0");
            
            // 누적 출석 횟수.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", cumulativeAttendanceCountKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", cumulativeAttendanceCountKey, "0");

            // 해고된 알바생 수.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalFiredPartTimerCountKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalFiredPartTimerCountKey, "0");
            
            // 광고 시청 수.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", totalWatchingAdCountKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", totalWatchingAdCountKey, "0");
            
            // 업무당 직원 처리 속도 증가.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceBasicPartTimerProcessingSpeedPerOrderBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceBasicPartTimerProcessingSpeedPerOrderBonusRateKey, "0");
            
            // 은화 수입량 증가.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceBasicSilverIncomeBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceBasicSilverIncomeBonusRateKey, "0");
            
            // 발전량 증가.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceBasicPowerGenerationBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceBasicPowerGenerationBonusRateKey, "0");
            
            // 층 수입량 증가.
            foreach (KeyValuePair<int, RoomData> tempRoom in rooms)
            {
                // rooms is filled from RoomConcept by this point, so each loaded floor gets its
                // own key, the prefix plus the floor number, seeded with "0".
                if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceBasicFloorSilverIncomeBonusRateKey + tempRoom.Key, string.Empty)))
                    CloudPlayerPrefs.SetString("play", reinforceBasicFloorSilverIncomeBonusRateKey + tempRoom.Key, "0");
            }

            // 은화 수입량 증가.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceAdvanceSilverIncomeBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceAdvanceSilverIncomeBonusRateKey, "0");

            // 발전량 증가.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceAdvancePowerGenerationBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceAdvancePowerGenerationBonusRateKey, "0");
            
            // 직원 슬롯 수 증가.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceAdvanceAdditionalPartTimerSlotCountKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceAdvanceAdditionalPartTimerSlotCountKey, "0");

            // 업무 발생 확률 감소.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceAdvanceOrderOutputRateDecreaseBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceAdvanceOrderOutputRateDecreaseBonusRateKey, "0");

            // 업무 발생 확률 증가.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceAdvanceOrderOutputRateIncreaseBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceAdvanceOrderOutputRateIncreaseBonusRateKey, "0");

            // 은화 수입 빈도 감소.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRateKey, "0");
            
            // 은화 소모량 감소.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceAdvanceSilverCostReduceBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceAdvanceSilverCostReduceBonusRateKey, "0");
            
            // 쉬는 시간 수입 증가율 증가.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", reinforceAdvanceBreakIncomeRateIncreaseBonusRateKey, string.Empty)))
                CloudPlayerPrefs.SetString("play", reinforceAdvanceBreakIncomeRateIncreaseBonusRateKey, "0");

            // 확장 여부.
            if (string.IsNullOrEmpty(CloudPlayerPrefs.GetString("play", "isExpansion", string.Empty)))
                CloudPlayerPrefs.SetString("play", "isExpansion", "false");
            
            // 구매 횟수.
            fgCSVReader.LoadFromResourceFile("Data/PurchaseConcept", Encoding.GetEncoding(949), items =>
            {
                // Only IDs listed in PurchaseConcept get a count key; Purchase later ignores any
                // other ID.
                string id = items["ID"];
                if (!CloudPlayerPrefs.HasKey("play", purchaseCountKeyPrefix + id))
                    CloudPlayerPrefs.SetInt("play", purchaseCountKeyPrefix + id, 0);
            });
            
            // 업적 초기화.
            achievements.InitData();
            
            // 강화 초기화.
            reinforces.InitData();
        }
        // 데이터 초기화.
        else
        {
            // 알바생 정보 초기화.
            partTimers.Clear();
            
            // 방 초기화.
            foreach (KeyValuePair<int, RoomData> tempRoom in GenericSingleton<GameManager>.instance.userData.rooms)
            {
                // Reset branch: each room is reset and saved through DataController, and the
                // common reload below loads that saved state back.
                tempRoom.Value.Reset();
                GenericSingleton<DataController>.instance.SaveRoomData(tempRoom.Value);
            }
            // The scene's room objects then redraw their info panel and button text from the reset
            // data.
            GenericSingleton<GameManager>.instance.rooms.ForEach(room =>
            {
                room.UpdateInfoPanel();
                room.UpdateButtonText();
            });
            
            // 발전실 초기화.
            foreach (KeyValuePair<int, PlantData> tempPlant in GenericSingleton<GameManager>.instance.userData.plants)
            {
                // Plants go through the same reset, save and redraw steps as rooms.
                tempPlant.Value.Reset();
                GenericSingleton<DataController>.instance.SavePlantData(tempPlant.Value);
            }
            GenericSingleton<GameManager>.instance.plants.ForEach(plant =>
            {
                plant.UpdateInfoPanel();
                plant.UpdateButtonText();
            });
            
            // 재화 초기화.
            CloudPlayerPrefs.SetString("play", totalSilverKey, GenericSingleton<ConstantValueManager>.instance["시작 은화"].ToBigInteger().ToString());
            // Together with the silver line above, only silver and power return to their starting
            // constants; gold, idea, knowhow, counters and reinforce rates keep their stored
            // values.
            CloudPlayerPrefs.SetString("play", totalGenerationPowerKey, GenericSingleton<ConstantValueManager>.instance["시작 전력"].ToBigInteger().ToString());
            // Consumption restarts at zero; UpdateTotalFreePower recomputes both power totals from
            // rooms and plants during the reload.
            CloudPlayerPrefs.SetString("play", totalConsumptionPowerKey, "0");
        }
        
        // Common reload, run on both branches: values are read back from CloudPlayerPrefs into
        // memory. The time strings were written with DateTime.ToString and are read with
        // DateTime.Parse, both using the current culture.
        officeAdsTime = DateTime.Parse(CloudPlayerPrefs.GetString("play", "officeAdsTime", string.Empty));
        marketingAdsTime = DateTime.Parse(CloudPlayerPrefs.GetString("play", "marketingAdsTime", string.Empty));
        marketingIdeaTime = DateTime.Parse(CloudPlayerPrefs.GetString("play", "marketingIdeaTime", string.Empty));
        marketingGoldTime = DateTime.Parse(CloudPlayerPrefs.GetString("play", "marketingGoldTime", string.Empty));
        purchaseAdsTime = DateTime.Parse(CloudPlayerPrefs.GetString("play", "purchaseAdsTime", string.Empty));
        
        marketingAdsBonusRate = CloudPlayerPrefs.GetFloat("play", marketingAdsBonusRateKey, 1f);
        marketingIdeaBonusRate = CloudPlayerPrefs.GetFloat("play", marketingIdeaBonusRateKey, 1f);
        marketingGoldBonusRate = CloudPlayerPrefs.GetFloat("play", marketingGoldBonusRateKey, 1f);
        // superBonusRate is never stored, so every InitData call returns it to 1 whatever
        // SetSuperBonusRate set before.
        superBonusRate = 1f;
        // The combined marketing factor is the product of the three rates, e.g. 1.5 × 1 × 2 = 3;
        // each marketing setter recomputes it the same way.
        marketingAllBonusRate = marketingAdsBonusRate * marketingIdeaBonusRate * marketingGoldBonusRate;
        
        // The PopularityConcept table is read again on both branches to rebuild popularityReward;
        // in this pass a blank No becomes row 0, and a row with no stored status reads as 0.
        fgCSVReader.LoadFromResourceFile("Data/PopularityConcept", Encoding.GetEncoding(949), items =>
        {
            int number = int.Parse(string.IsNullOrEmpty(items["No"]) ? "0" : items["No"]);
            popularityReward[number] = CloudPlayerPrefs.GetInt("play", popularityRewardKey + number.ToString(), 0);
        });
        // Built from the text seeded or saved earlier under this key.
        popularityRewardSilverBonusPerSecond = new BigInteger(CloudPlayerPrefs.GetString("play", popularityRewardSilverBonusPerSecondKey, string.Empty));
        // The date was written by SetLastAttendanceDate as int text, so it reads back within the
        // int range.
        lastAttendanceDate = int.Parse(CloudPlayerPrefs.GetString("play", lastAttendanceDateKey, "0"));
        
        // totalGold itself is not read; UpdateTotalGold rebuilds it from these two parts at the
        // end of InitData.
        totalGainGold = new BigInteger(CloudPlayerPrefs.GetString("play", totalGainGoldKey, string.Empty));
        totalInAppGold = new BigInteger(CloudPlayerPrefs.GetString("play", totalInAppGoldKey, string.Empty));
        maximumInAppGold = new BigInteger(CloudPlayerPrefs.GetString("play", maximumInAppGoldKey, string.Empty));
        
        totalSilver = new BigInteger(CloudPlayerPrefs.GetString("play", totalSilverKey, string.Empty));
        
        // These stored power totals are replaced when UpdateTotalFreePower runs during the room
        // pass below, so the free power derived here is provisional.
        totalGenerationPower = new BigInteger(CloudPlayerPrefs.GetString("play", totalGenerationPowerKey, string.Empty));
        
        totalConsumptionPower = new BigInteger(CloudPlayerPrefs.GetString("play", totalConsumptionPowerKey, string.Empty));
        totalFreePower = totalGenerationPower - totalConsumptionPower;
        
        totalIdea = new BigInteger(CloudPlayerPrefs.GetString("play", totalIdeaKey, string.Empty));
        
        totalKnowhow = new BigInteger(CloudPlayerPrefs.GetString("play", totalKnowhowKey, string.Empty));
        
        // Counters are stored as text and parsed with int.Parse, matching how their Add methods
        // write them with int.ToString.
        totalSolvedOrder = int.Parse(CloudPlayerPrefs.GetString("play", totalSolvedOrderKey, "0"));
        
        totalHiredPartTimerCount = int.Parse(CloudPlayerPrefs.GetString("play", totalHiredPartTimerCountKey, "0"));
        
        totalExpansionCount = int.Parse(CloudPlayerPrefs.GetString("play", totalExpansionCountKey, "0"));
        
        maximumBuyRoomFloor = int.Parse(CloudPlayerPrefs.GetString("play", maximumBuyRoomFloorKey, "0"));
        
        totalUpgradeRoomGradeCount = int.Parse(CloudPlayerPrefs.GetString("play", totalUpgradeRoomGradeCountKey, "0"));
        
        cumulativeAttendanceCount = int.Parse(CloudPlayerPrefs.GetString("play", cumulativeAttendanceCountKey, "0"));
        
        totalFiredPartTimerCount = int.Parse(CloudPlayerPrefs.GetString("play", totalFiredPartTimerCountKey, "0"));
        
        totalWatchingAdCount = int.Parse(CloudPlayerPrefs.GetString("play", totalWatchingAdCountKey, "0"));
        
        // 업무당 직원 처리 속도 증가.
        reinforceBasicPartTimerProcessingSpeedPerOrderBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceBasicPartTimerProcessingSpeedPerOrderBonusRateKey, "0"));
        
        // 은화 수입량 증가.
        reinforceBasicSilverIncomeBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceBasicSilverIncomeBonusRateKey, "0"));
        
        // 발전량 증가.
        reinforceBasicPowerGenerationBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceBasicPowerGenerationBonusRateKey, "0"));
        
        // 층 수입량 증가.
        reinforceBasicFloorSilverIncomeBonusRate = new Dictionary<int, float>();
        // The floor map is rebuilt from scratch with one entry per floor in rooms, reading the
        // per-floor keys and falling back to "0". Reinforce rates use float.Parse in the current
        // culture, matching the setters that write them with float.ToString.
        foreach (KeyValuePair<int, RoomData> tempRoom in rooms)
        {
            reinforceBasicFloorSilverIncomeBonusRate[tempRoom.Key] = float.Parse(CloudPlayerPrefs.GetString("play", reinforceBasicFloorSilverIncomeBonusRateKey + tempRoom.Key, "0"));
        }
        
        // 은화 수입량 증가.
        reinforceAdvanceSilverIncomeBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceAdvanceSilverIncomeBonusRateKey, "0"));
        
        // 발전량 증가.
        reinforceAdvancePowerGenerationBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceAdvancePowerGenerationBonusRateKey, "0"));
        
        // 직원 슬롯 수 증가.
        reinforceAdvanceAdditionalPartTimerSlotCount = int.Parse(CloudPlayerPrefs.GetString("play", reinforceAdvanceAdditionalPartTimerSlotCountKey, "0"));

        // 업무 발생 확률 감소.
        reinforceAdvanceOrderOutputRateDecreaseBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceAdvanceOrderOutputRateDecreaseBonusRateKey, "0"));

        // 업무 발생 확률 증가.
        reinforceAdvanceOrderOutputRateIncreaseBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceAdvanceOrderOutputRateIncreaseBonusRateKey, "0"));

        // 은화 수입 빈도 감소.
        reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRateKey, "0"));
        
        // 은화 소모량 감소.
        reinforceAdvanceSilverCostReduceBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceAdvanceSilverCostReduceBonusRateKey, "0"));
        
        // 쉬는 시간 수입 증가율 증가.
        reinforceAdvanceBreakIncomeRateIncreaseBonusRate = float.Parse(CloudPlayerPrefs.GetString("play", reinforceAdvanceBreakIncomeRateIncreaseBonusRateKey, "0"));

        // 확장 여부.
        isExpansion = bool.Parse(CloudPlayerPrefs.GetString("play", "isExpansion", string.Empty));

        // 구매 횟수.
        fgCSVReader.LoadFromResourceFile("Data/PurchaseConcept", Encoding.GetEncoding(949), items =>
        {
            // Entries are set by indexer, so a repeated ID overwrites rather than throws, and IDs
            // absent from the table are never added.
            string id = items["ID"];
            purchaseCount[id] = CloudPlayerPrefs.GetInt("play", purchaseCountKeyPrefix + id, 0);
        });
        
        // Saved per-room state is loaded into each RoomData through DataController; on the reset
        // branch this loads the data just saved.
        foreach (KeyValuePair<int, RoomData> room in GenericSingleton<GameManager>.instance.userData.rooms)
        {
            GenericSingleton<DataController>.instance.LoadRoomData(room.Value);
        }
        GenericSingleton<GameManager>.instance.rooms.ForEach(room =>
        {
            // For each scene room object, its RoomData is upgraded again with the level it already
            // holds and the section's minimum grade, and power totals are recomputed after each
            // room so the upgraded consumePower is counted.
            int minGrade = room.GetSectionMinGrade();
            rooms[room.floor].Upgrade(rooms[room.floor].level, minGrade); // 강제 적용
            GenericSingleton<GameManager>.instance.userData.UpdateTotalFreePower();
        });
        
        // Skins are set once, after every room has been upgraded again.
        Room.SetAllSectionSkin();
        
        // Plant data loads after the room pass; the UpdateTotalFreePower call near the end of
        // InitData recounts generation with the loaded plants.
        foreach (KeyValuePair<int, PlantData> plant in GenericSingleton<GameManager>.instance.userData.plants)
        {
            GenericSingleton<DataController>.instance.LoadPlantData(plant.Value);
        }
        // Floor panels are reset once both rooms and plants hold their loaded state.
        GenericSingleton<GameManager>.instance.gamePanelMenu.ResetAllFloors();

        // Each room gets slots 0 to its own partTimerSlotCount − 1, the RoomData count rather than
        // this class's; a room with a count of 3 gets slots 0, 1 and 2 before any part-timer is
        // placed.
        foreach (KeyValuePair<int, RoomData> tempRoom in GenericSingleton<GameManager>.instance.userData.rooms)
        {
            for (int i = 0; i < tempRoom.Value.partTimerSlotCount; ++i)
            {
                tempRoom.Value.AddPartTimerSlot(i);
            }
        }

        // 불러오기.
        {
            // 알바생 정보 불러오기.
            string[] keys = GenericSingleton<DataController>.instance.GetPartTimerDataKeys();
            // A null key list means no part-timers are stored, and partTimers stays as it is.
            if (keys != null)
            {
                foreach (string key in keys)
                {
                    // Each stored part-timer is loaded and registered; only those with data, a
                    // floor above 0 and a slot of 0 or more are placed, so floor 3 slot 1 goes
                    // into rooms[3] slot 1 while floor 0 stays unplaced. A placed floor missing
                    // from rooms makes the indexer throw.
                    PartTimerData tempPartTimer = GenericSingleton<DataController>.instance.LoadPartTimerData(key);
                    // Add throws if the key is already in partTimers; the reset branch clears the
                    // dictionary first.
                    partTimers.Add(tempPartTimer.key, tempPartTimer);
                    // 알바 배치 정보가 유효할 시 배치.
                    if (!tempPartTimer.isEmpty && tempPartTimer.floor > 0 && tempPartTimer.slot >= 0)
                        rooms[tempPartTimer.floor].AddPartTimer(tempPartTimer.slot, tempPartTimer);
                }
            }
            
            // 총 보유 금화를 업데이트한다.
            UpdateTotalGold();
            // 총 보유 은화를 업데이트한다.
            UpdateTotalSilver();
            // 총 여유 전력을 업데이트한다.
            UpdateTotalFreePower();
            // 총 보유 아이디어를 업데이트한다.
            UpdateTotalIdea();
            // 총 보유 노하우를 업데이트한다.
            UpdateTotalKnowhow();
            // 총 보유 슬롯 수를 업데이트한다.
            UpdatePartTimerSlotCount();
        }
    }

    #endregion

    #region Public Func
    
    /// <summary>
    /// 방 데이터를 가져온다.
    /// </summary>
    /// <param name="floor">방 층.</param>
    public RoomData GetRoomData(int floor)
    {
        // Returns null instead of throwing for a floor with no room, so callers check the result.
        if (rooms.ContainsKey(floor))
            return rooms[floor];

        return null;
    }

    /// <summary>
    /// 구매한 방을 중에 가장 높은 방의 층 정보를 가져온다.
    /// </summary>
    /// <returns>가장 높은 방 층.</returns>
    public int GetMaximumFloorOfRoomsBought()
    {
        int result = 0;
        // Highest floor among rooms with level above 0, or 0 when none is bought; with floors 1, 2
        // and 5 at levels 3, 0 and 1 the result is 5.
        foreach (KeyValuePair<int, RoomData> tempRoomData in rooms)
        {
            if (tempRoomData.Value.level > 0)
            {
                if (result < tempRoomData.Key)
                    result = tempRoomData.Key;
            }
        }
        
        return result;
    }
    
    /// <summary>
    /// 발전소 데이터를 가져온다.
    /// </summary>
    /// <param name="floor">발전소 층.</param>
    /// <returns>해당 층의 발전소 데이터.</returns>
    public PlantData GetPlantData(int floor)
    {
        // Same null-on-missing rule as GetRoomData.
        if (plants.ContainsKey(floor))
            return plants[floor];

        return null;
    }
    
    /// <summary>
    /// 구매한 발전소 중에 가장 높은 발전소의 층 정보를 가져온다.
    /// </summary>
    /// <returns>가장 높은 발전소 층.</returns>
    public int GetMaximumFloorOfPlantsBought()
    {
        int result = 0;
        // Same rule as GetMaximumFloorOfRoomsBought, over plants: the highest floor with level
        // above 0, else 0.
        foreach (KeyValuePair<int, PlantData> tempPlantData in plants)
        {
            if (tempPlantData.Value.level > 0)
            {
                if (result < tempPlantData.Key)
                    result = tempPlantData.Key;
            }
        }
        
        return result;
    }
    
    /// <summary>
    /// 구매한 방과 발전실 그리고 별의 총합을 가져온다.
    /// </summary>
    /// <returns>구매한 방과 발전실 별의 총합값.</returns>
    public int GetTotalStarsBought()
    {
        int result = 0;
        
        // Sums star over every room and plant in the tables, bought or not, so unbought entries
        // add whatever star value they hold.
        result += rooms.Values.Sum(room => room.star);
        result += plants.Values.Sum(plant => plant.star);
        
        return result;
    }
    
    /// <summary>
    /// 구매한 방과 발전실 그리고 별의 총합을 가져온다.
    /// </summary>
    /// <returns>구매한 방과 발전실 별의 총합값.</returns>
    public int GetTotalAccumulateStarsBought()
    {
        int result = 0;
        
        // Same sum as GetTotalStarsBought, taken over accumulateStar.
        result += rooms.Values.Sum(room => room.accumulateStar);
        result += plants.Values.Sum(plant => plant.accumulateStar);
        
        return result;
    }
    
    /// <summary>
    /// 구매한 방과 발전실의 지정한 등급의 총합을 가져온다.
    /// </summary>
    /// <param name="grade">세어볼 등급.</param>
    /// <returns>구매한 방과 발전실 지정한 등급의 총합값.</returns>
    public int GetTotalGradesBought(int grade)
    {
        int result = 0;
        
        // Counts rooms and plants whose grade equals the argument, bought or not; two rooms and
        // one plant at grade 2 give 3.
        result += rooms.Values.Count(room => room.grade == grade);
        result += plants.Values.Count(plant => plant.grade == grade);
        
        return result;
    }

    /// <summary>
    /// 알바생 정보를 가져온다.
    /// </summary>
    /// <param name="key">알바생 id.</param>
    /// <returns>해당 알바생 정보.</returns>
    public PartTimerData GetPartTimerData(string key)
    {
        // Returns null for an unknown key.
        if (partTimers.ContainsKey(key))
            return partTimers[key];

        return null;
    }

    /// <summary>
    /// Returns the live dictionary itself, so changes through it alter partTimers; with no hired
    /// part-timers it returns null rather than an empty dictionary.
    /// </summary>
    public Dictionary<string, PartTimerData> GetAllPartTimerDatas()
    {
        if (partTimers.Count > 0)
            return partTimers;

        return null;
    }

    /// <summary>
    /// 알바생 정보를 추가한다.
    /// </summary>
    /// <param name="data">추가할 알바생 정보.</param>
    public void AddPartTimer(PartTimerData data)
    {
        // Add throws on a repeated key before the counter or storage is touched, so a duplicate
        // leaves no partial change.
        partTimers.Add(data.key, data);
        // Each successful add counts as one hire and is then saved through DataController.
        AddTotalHiredPartTimerCount(1);
        
        GenericSingleton<DataController>.instance.SavePartTimerData(data);
    }
    
    /// <summary>
    /// 알바생 정보를 제거한다.
    /// </summary>
    /// <param name="data">제거할 알바생 정보.</param>
    /// <param name="isFired">해고인지.</param>
    public void RemovePartTimer(PartTimerData data, bool isFired)
    {
        // An unknown key is ignored: no counter change and no storage removal.
        if (partTimers.ContainsKey(data.key))
        {
            partTimers.Remove(data.key);
            // Only a fire raises the fired counter; other removals just drop the entry and its
            // stored data.
            if (isFired)
                AddTotalFiredPartTimerCount(1);
            
            GenericSingleton<DataController>.instance.RemovePartTimerData(data);
        }
    }
    
    /// <summary>
    /// 고용한 알바생의 총 인원 수 가져온다.
    /// </summary>
    /// <returns>고용한 알바생의 총 인원 수.</returns>
    public int GetAllPartTimerCount()
    {
        return partTimers.Count;
    }
    
    /// <summary>
    /// 알바 슬롯 개수 업데이트.
    /// </summary>
    public void UpdatePartTimerSlotCount()
    {
        // The slot count is the "직원 슬롯" constant plus the reinforced extra slots, e.g. 3 + 2 = 5;
        // the maximum comes from a separate constant, and both are cast to int from the
        // ConstantValueManager value.
        partTimerSlotCount = (int)GenericSingleton<ConstantValueManager>.instance["직원 슬롯"] + reinforceAdvanceAdditionalPartTimerSlotCount;
        partTimerMaximumSlotCount = (int)GenericSingleton<ConstantValueManager>.instance["직원 최대 슬롯"];
    }

    /// <summary>
    /// 인기 보상 획득 여부를 가져온다.
    /// </summary>
    /// <param name="number">인기 보상 인덱스.</param>
    /// <returns>인기 보상 획득 여부.</returns>
    public int GetPopularityReward(int number)
    {
        // Throws KeyNotFoundException for a number not loaded from PopularityConcept.
        return popularityReward[number];
    }
    
    /// <summary>
    /// 인기 보상 획득 여부를 설정한다.
    /// </summary>
    /// <param name="status">획득 상태.</param>
    /// <param name="number">인기 보상 인덱스.</param>
    public void SetPopularityReward(int status, int number)
    {
        // Writes memory and storage together; the indexer adds the number if it was not loaded.
        popularityReward[number] = status;
        CloudPlayerPrefs.SetInt("play", popularityRewardKey + number.ToString(), status);
    }

    /// <summary>
    /// 인기 보상 초당 은화 보너스율을 설정한다.
    /// </summary>
    /// <param name="silverBonusPerSecond">초당 획득 가능한 은화.</param>
    public void SetPopularityRewardSilverBonusPerSecond(BigInteger silverBonusPerSecond)
    {
        // Overwrites rather than adds, and stores the value as text.
        popularityRewardSilverBonusPerSecond = silverBonusPerSecond;
        CloudPlayerPrefs.SetString("play", popularityRewardSilverBonusPerSecondKey, popularityRewardSilverBonusPerSecond.ToString());
    }

    /// <summary>
    /// 총 보유 금화 업데이트.
    /// </summary>
    private void UpdateTotalGold()
    {
        // The gold total is the sum of gained and in-app gold, e.g. 30 + 100 = 130, held only in
        // memory.
        totalGold = totalGainGold + totalInAppGold;
        
        // With no gold text list the total is still updated and only the redraw is skipped; each
        // text is formatted with the GameSetting symbol, radix, symbol-count and fraction
        // settings.
        if (GenericSingleton<GameManager>.instance.goldTexts != null)
        {
            foreach (Text goldText in GenericSingleton<GameManager>.instance.goldTexts)
            {
                goldText.text = totalGold.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                    GenericSingleton<GameSetting>.instance.radixCount,
                    GenericSingleton<GameSetting>.instance.displaySymbolCount,
                    GenericSingleton<GameSetting>.instance.fractionalPartCount);
            }
        }
    }

    /// <summary>
    /// 총 보유 은화 업데이트.
    /// </summary>
    private void UpdateTotalSilver()
    {
        // Only redraws: totalSilver has already been changed when this runs.
        if (GenericSingleton<GameManager>.instance.silverTexts != null)
        {
            foreach (Text silverText in GenericSingleton<GameManager>.instance.silverTexts)
            {
                silverText.text = totalSilver.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                    GenericSingleton<GameSetting>.instance.radixCount,
                    GenericSingleton<GameSetting>.instance.displaySymbolCount,
                    GenericSingleton<GameSetting>.instance.fractionalPartCount);
            }
        }
    }

    /// <summary>
    /// 총 여유 전력 업데이트.
    /// </summary>
    public void UpdateTotalFreePower()
    {
        // Generation restarts from the "시작 전력" constant on every call and adds each plant's
        // generationPower, so repeated calls do not pile up.
        totalGenerationPower = BigInteger.Parse(GenericSingleton<ConstantValueManager>.instance["시작 전력"].ToBigInteger().ToString());
        foreach (KeyValuePair<int, PlantData> tempPlant in plants)
            totalGenerationPower += tempPlant.Value.generationPower;
        
        // Consumption is the sum of every room's consumePower; with start 100, plants 50 and 30
        // and rooms totalling 120, free power is 180 − 120 = 60.
        totalConsumptionPower = BigInteger.Zero;
        foreach (KeyValuePair<int, RoomData> tempRoom in rooms)
            totalConsumptionPower += tempRoom.Value.consumePower;

        totalFreePower = totalGenerationPower - totalConsumptionPower;
        
        // Both sums are stored, while the free amount stays in memory only.
        CloudPlayerPrefs.SetString("play", totalGenerationPowerKey, totalGenerationPower.ToString());
        CloudPlayerPrefs.SetString("play", totalConsumptionPowerKey, totalConsumptionPower.ToString());
        
        if (GenericSingleton<GameManager>.instance.freePowerTexts != null)
        {
            foreach (Text freePowerText in GenericSingleton<GameManager>.instance.freePowerTexts)
            {
                // A positive free amount gets a leading "+", so 60 shows as "+" followed by the
                // formatted 60; zero and negative values are shown without it.
                if (totalFreePower > 0)
                {
                    freePowerText.text =
                        "+" + totalFreePower.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                            GenericSingleton<GameSetting>.instance.radixCount,
                            GenericSingleton<GameSetting>.instance.displaySymbolCount,
                            GenericSingleton<GameSetting>.instance.fractionalPartCount);
                }
                else
                {
                    freePowerText.text =
                        totalFreePower.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                            GenericSingleton<GameSetting>.instance.radixCount,
                            GenericSingleton<GameSetting>.instance.displaySymbolCount,
                            GenericSingleton<GameSetting>.instance.fractionalPartCount);
                }
            }
        }
    }

    /// <summary>
    /// 총 보유 아이디어 업데이트.
    /// </summary>
    private void UpdateTotalIdea()
    {
        // Like UpdateTotalSilver, this only formats the current value onto each idea text.
        if (GenericSingleton<GameManager>.instance.ideaTexts != null)
        {
            foreach (Text ideaText in GenericSingleton<GameManager>.instance.ideaTexts)
            {
                ideaText.text = totalIdea.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                    GenericSingleton<GameSetting>.instance.radixCount,
                    GenericSingleton<GameSetting>.instance.displaySymbolCount,
                    GenericSingleton<GameSetting>.instance.fractionalPartCount);
            }
        }
    }

    /// <summary>
    /// 총 보유 노하우 업데이트.
    /// </summary>
    private void UpdateTotalKnowhow()
    {
        if (GenericSingleton<GameManager>.instance.knowhowTexts != null)
        {
            foreach (Text knowhowText in GenericSingleton<GameManager>.instance.knowhowTexts)
            {
                knowhowText.text = totalKnowhow.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                    GenericSingleton<GameSetting>.instance.radixCount,
                    GenericSingleton<GameSetting>.instance.displaySymbolCount,
                    GenericSingleton<GameSetting>.instance.fractionalPartCount);
            }
        }
    }

    /// <summary>
    /// 총 초당 수입을 가져온다.
    /// </summary>
    /// <returns>총 초당 수입 은화.</returns>
    public BigInteger GetTotalSilverIncomePerSeconds()
    {
        // Sums silverIncomePerSeconds over every room starting from zero, so an empty table gives
        // zero.
        return rooms.Values.Aggregate(BigInteger.Zero, (income, room) => income + room.silverIncomePerSeconds);
    }
    
    /// <summary>
    /// 총 보유 금화를 추가한다.
    /// </summary>
    /// <param name="value">더할 금화.</param>
    /// <param name="isInApp">인 앱 구매.</param>
    public void AddTotalGold(BigInteger value, bool isInApp = false)
    {
        // In-app grants raise both the current and the maximum in-app totals by the same value.
        if (isInApp)
        {
            totalInAppGold += value;
            maximumInAppGold += value;
        }
        else
        {
            // Earned gold and spending (a negative value) go to totalGainGold while the result
            // stays at or above zero; gain 80 with value −50 leaves gain 30.
            if (totalGainGold + value >= BigInteger.Zero)
                totalGainGold += value;
            else
            {
                // When spending exceeds gained gold, the shortfall comes out of in-app gold: gain
                // 30, in-app 100 and value −50 give 30 − 50 = −20, so in-app becomes 80 and gain
                // 0, total 80. maximumInAppGold is not lowered.
                totalInAppGold += totalGainGold + value;
                totalGainGold = BigInteger.Zero;
            }
        }
        
        // All three parts are stored on every call, whichever branch ran, before totalGold and its
        // texts are refreshed.
        CloudPlayerPrefs.SetString("play", totalGainGoldKey, totalGainGold.ToString());
        CloudPlayerPrefs.SetString("play", totalInAppGoldKey, totalInAppGold.ToString());
        CloudPlayerPrefs.SetString("play", maximumInAppGoldKey, maximumInAppGold.ToString());

        UpdateTotalGold();
    }
    
    /// <summary>
    /// 총 보유 은화를 추가한다.
    /// </summary>
    /// <param name="value">더할 은화.</param>
    public void AddTotalSilver(BigInteger value)
    {
        // A negative value subtracts; the result is stored as text and then redrawn.
        totalSilver += value;
        CloudPlayerPrefs.SetString("play", totalSilverKey, totalSilver.ToString());
        
        UpdateTotalSilver();
    }
    
    /// <summary>
    /// 총 보유 아이디어를 추가한다.
    /// </summary>
    /// <param name="value">더할 아이디어.</param>
    public void AddTotalIdea(BigInteger value)
    {
        // Same store-then-redraw order as AddTotalSilver.
        totalIdea += value;
        CloudPlayerPrefs.SetString("play", totalIdeaKey, totalIdea.ToString());
        
        UpdateTotalIdea();
    }

    /// <summary>
    /// 총 보유 노하우를 추가한다.
    /// </summary>
    /// <param name="value">더할 노하우.</param>
    public void AddTotalKnowhow(BigInteger value)
    {
        // Same store-then-redraw order as AddTotalSilver.
        totalKnowhow += value;
        CloudPlayerPrefs.SetString("play", totalKnowhowKey, totalKnowhow.ToString());
        
        UpdateTotalKnowhow();
    }

    /// <summary>
    /// 총 해결한 업무 횟수를 추가한다.
    /// </summary>
    /// <param name="value">해결한 업무 횟수.</param>
    public void AddTotalSolvedOrder(int value)
    {
        // Counters like this one are only stored, with no text to redraw.
        totalSolvedOrder += value;
        CloudPlayerPrefs.SetString("play", totalSolvedOrderKey, totalSolvedOrder.ToString());
    }
    
    /// <summary>
    /// 총 고용한 알바생 수를 추가한다.
    /// </summary>
    /// <param name="value">고용한 알바생 수.</param>
    public void AddTotalHiredPartTimerCount(int value)
    {
        // AddPartTimer calls this with 1 for each hire.
        totalHiredPartTimerCount += value;
        CloudPlayerPrefs.SetString("play", totalHiredPartTimerCountKey, totalHiredPartTimerCount.ToString());
    }
    
    /// <summary>
    /// 총 확장한 횟수를 추가한다.
    /// </summary>
    /// <param name="value">총 확장한 횟수.</param>
    public void AddTotalExpansionCount(int value)
    {
        totalExpansionCount += value;
        CloudPlayerPrefs.SetString("play", totalExpansionCountKey, totalExpansionCount.ToString());
    }

    /// <summary>
    /// 가장 높은 층을 확정한다.
    /// </summary>
    /// <param name="value">적절하다고 판단되는 층.</param>
    public void SetMaximumBuyRoomFloor(int value)
    {
        // Keeps the larger of the stored and given floors: with 4 stored, 3 leaves 4 and 6 sets 6;
        // the value is stored even when unchanged.
        if (maximumBuyRoomFloor < value)
            maximumBuyRoomFloor = value;

        CloudPlayerPrefs.SetString("play", maximumBuyRoomFloorKey, maximumBuyRoomFloor.ToString());
    }
    
    /// <summary>
    /// 총 방 등급 증가 횟수를 추가한다.
    /// </summary>
    /// <param name="value">총 방 등급 증가 횟수.</param>
    public void AddTotalUpgradeRoomGradeCount(int value)
    {
        totalUpgradeRoomGradeCount += value;
        CloudPlayerPrefs.SetString("play", totalUpgradeRoomGradeCountKey, totalUpgradeRoomGradeCount.ToString());
    }
    
    /// <summary>
    /// 총 출석 횟수를 추가한다.
    /// </summary>
    /// <param name="value">총 출석 횟수.</param>
    public void AddCumulativeAttendanceCount(int value)
    {
        // Adds to the count, while SetCumulativeAttendanceCount replaces it outright.
        cumulativeAttendanceCount += value;
        CloudPlayerPrefs.SetString("play", cumulativeAttendanceCountKey, cumulativeAttendanceCount.ToString());
    }
    
    /// <summary>
    /// 총 출석 횟수를 설정한다.
    /// </summary>
    /// <param name="value">총 출석 횟수.</param>
    public void SetCumulativeAttendanceCount(int value)
    {
        cumulativeAttendanceCount = value;
        CloudPlayerPrefs.SetString("play", cumulativeAttendanceCountKey, cumulativeAttendanceCount.ToString());
    }
        
    /// <summary>
    /// 총 해고된 알바생 수를 추가한다.
    /// </summary>
    /// <param name="value">해고된 알바생 수.</param>
    public void AddTotalFiredPartTimerCount(int value)
    {
        // RemovePartTimer calls this with 1 when a removal is a fire.
        totalFiredPartTimerCount += value;
        CloudPlayerPrefs.SetString("play", totalFiredPartTimerCountKey, totalFiredPartTimerCount.ToString());
    }
    
    /// <summary>
    /// 총 광고 시청 수를 추가한다.
    /// </summary>
    /// <param name="value">광고 시청 수.</param>
    public void AddTotalWatchingAdCount(int value)
    {
        totalWatchingAdCount += value;
        CloudPlayerPrefs.SetString("play", totalWatchingAdCountKey, totalWatchingAdCount.ToString());
    }

    /// <summary>
    /// 강화: 업무당 직원 처리 속도 증가.
    /// </summary>
    /// <param name="value">증가율.</param>
    public void SetReinforceBasicPartTimerProcessingSpeedPerOrderBonusRate(float value)
    {
        // Reinforce setters replace the rate instead of adding to it and write it with
        // float.ToString, which InitData reads back with float.Parse.
        reinforceBasicPartTimerProcessingSpeedPerOrderBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceBasicPartTimerProcessingSpeedPerOrderBonusRateKey, reinforceBasicPartTimerProcessingSpeedPerOrderBonusRate.ToString());
    }
    
    /// <summary>
    /// 강화: 은화 수입량 증가.
    /// </summary>
    /// <param name="value">증가율.</param>
    public void SetReinforceBasicSilverIncomeBonusRate(float value)
    {
        reinforceBasicSilverIncomeBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceBasicSilverIncomeBonusRateKey, reinforceBasicSilverIncomeBonusRate.ToString());
    }
    
    /// <summary>
    /// 강화: 발전량 증가.
    /// </summary>
    /// <param name="value">증가율.</param>
    public void SetReinforceBasicPowerGenerationBonusRate(float value)
    {
        reinforceBasicPowerGenerationBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceBasicPowerGenerationBonusRateKey, reinforceBasicPowerGenerationBonusRate.ToString());
    }
    
    /// <summary>
    /// 강화: 층 수입량 증가.
    /// </summary>
    /// <param name="value">증가율.</param>
    /// <param name="floor">방 층.</param>
    public void SetReinforceBasicFloorSilverIncomeBonusRate(float value, int floor)
    {
        // The indexer adds the floor if it is missing; the key is the prefix plus the floor, so
        // floor 7 is stored under the prefix followed by 7.
        reinforceBasicFloorSilverIncomeBonusRate[floor] = value;
        CloudPlayerPrefs.SetString("play", reinforceBasicFloorSilverIncomeBonusRateKey + floor, reinforceBasicFloorSilverIncomeBonusRate[floor].ToString());
    }

    /// <summary>
    /// 강화: 은화 수입량 증가.
    /// </summary>
    /// <param name="value">증가율.</param>
    public void SetReinforceAdvanceSilverIncomeBonusRate(float value)
    {
        reinforceAdvanceSilverIncomeBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceAdvanceSilverIncomeBonusRateKey, reinforceAdvanceSilverIncomeBonusRate.ToString());
    }
    
    /// <summary>
    /// 강화: 발전량 증가.
    /// </summary>
    /// <param name="value">증가율.</param>
    public void SetReinforceAdvancePowerGenerationBonusRate(float value)
    {
        reinforceAdvancePowerGenerationBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceAdvancePowerGenerationBonusRateKey, reinforceAdvancePowerGenerationBonusRate.ToString());
    }

    /// <summary>
    /// 강화: 직원 슬롯 수 증가.
    /// </summary>
    /// <param name="value">증가 수.</param>
    public void SetReinforceAdvanceAdditionalPartTimerSlotCount(int value)
    {
        // partTimerSlotCount is derived only in UpdatePartTimerSlotCount, so it keeps its old
        // value until that method runs again.
        reinforceAdvanceAdditionalPartTimerSlotCount = value;
        CloudPlayerPrefs.SetString("play", reinforceAdvanceAdditionalPartTimerSlotCountKey, reinforceAdvanceAdditionalPartTimerSlotCount.ToString());
    }

    /// <summary>
    /// 강화: 업무 발생 확률 감소.
    /// </summary>
    /// <param name="value">감소율.</param>
    public void SetReinforceAdvanceOrderOutputRateDecreaseBonusRate(float value)
    {
        // The decrease and increase order-rate bonuses are stored under separate keys, and neither
        // setter touches the other.
        reinforceAdvanceOrderOutputRateDecreaseBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceAdvanceOrderOutputRateDecreaseBonusRateKey, reinforceAdvanceOrderOutputRateDecreaseBonusRate.ToString());
    }

    /// <summary>
    /// 강화: 업무 발생 확률 증가.
    /// </summary>
    /// <param name="value">증가율.</param>
    public void SetReinforceAdvanceOrderOutputRateIncreaseBonusRate(float value)
    {
        reinforceAdvanceOrderOutputRateIncreaseBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceAdvanceOrderOutputRateIncreaseBonusRateKey, reinforceAdvanceOrderOutputRateIncreaseBonusRate.ToString());
    }
    
    /// <summary>
    /// 강화: 은화 수입 빈도 감소.
    /// </summary>
    /// <param name="value">감소율.</param>
    public void SetReinforceAdvanceSilverIncomeFrequencyDecreaseBonusRate(float value)
    {
        reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRateKey, reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRate.ToString());
    }

    /// <summary>
    /// 강화: 은화 소모량 감소.
    /// </summary>
    /// <param name="value">감소율.</param>
    public void SetReinforceAdvanceSilverCostReduceBonusRate(float value)
    {
        reinforceAdvanceSilverCostReduceBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceAdvanceSilverCostReduceBonusRateKey, reinforceAdvanceSilverCostReduceBonusRate.ToString());
    }
    
    /// <summary>
    /// 강화: 쉬는 시간 수입 증가율 증가.
    /// </summary>
    /// <param name="value">증가율.</param>
    public void SetReinforceAdvanceBreakIncomeRateIncreaseBonusRate(float value)
    {
        reinforceAdvanceBreakIncomeRateIncreaseBonusRate = value;
        CloudPlayerPrefs.SetString("play", reinforceAdvanceBreakIncomeRateIncreaseBonusRateKey, reinforceAdvanceBreakIncomeRateIncreaseBonusRate.ToString());
    }

    /// <summary>
    /// 홍보 광고보기 보너스율을 추가한다.
    /// </summary>
    /// <param name="rate">증가율.</param>
    public void SetMarketingAdsBonusRate(float rate)
    {
        // Stores the rate with SetFloat and recomputes marketingAllBonusRate from all three rates,
        // so the product stays in step with each setter.
        marketingAdsBonusRate = rate;
        CloudPlayerPrefs.SetFloat("play", marketingAdsBonusRateKey, rate);
        marketingAllBonusRate = marketingAdsBonusRate * marketingIdeaBonusRate * marketingGoldBonusRate;
    }
    
    /// <summary>
    /// 홍보 노하우보기 보너스율을 추가한다.
    /// </summary>
    /// <param name="rate">증가율.</param>
    public void SetMarketingIdeaBonusRate(float rate)
    {
        marketingIdeaBonusRate = rate;
        CloudPlayerPrefs.SetFloat("play", marketingIdeaBonusRateKey, rate);
        marketingAllBonusRate = marketingAdsBonusRate * marketingIdeaBonusRate * marketingGoldBonusRate;
    }
    
    /// <summary>
    /// 홍보 골드 보너스율을 추가한다.
    /// </summary>
    /// <param name="rate">증가율.</param>
    public void SetMarketingGoldBonusRate(float rate)
    {
        // Same pattern as the other marketing setters: store, then recompute the product.
        marketingGoldBonusRate = rate;
        CloudPlayerPrefs.SetFloat("play", marketingGoldBonusRateKey, rate);
        marketingAllBonusRate = marketingAdsBonusRate * marketingIdeaBonusRate * marketingGoldBonusRate;
    }
    
    /// <summary>
    /// 마지막 출석 날짜를 설정한다.
    /// </summary>
    /// <param name="lastAttendanceDate">마지막 출석 날짜.</param>
    public void SetLastAttendanceDate(int lastAttendanceDate)
    {
        // this. separates the property from the parameter of the same name; the value is stored as
        // int text for int.Parse in InitData.
        this.lastAttendanceDate = lastAttendanceDate;
        CloudPlayerPrefs.SetString("play", lastAttendanceDateKey, this.lastAttendanceDate.ToString());
    }
    
    /// <summary>
    /// 구매 횟수를 추가한다.
    /// </summary>
    /// <param name="key">구매 횟수 키.</param>
    public void Purchase(string key)
    {
        // IDs not loaded from PurchaseConcept are ignored without error.
        if (!purchaseCount.ContainsKey(key))
            return;
        
        // Increments in memory and stores the new count with SetInt.
        purchaseCount[key]++;
        CloudPlayerPrefs.SetInt("play", purchaseCountKeyPrefix + key, purchaseCount[key]);
    }

    /// <summary>
    /// 슈퍼 보너스율을 추가한다.
    /// </summary>
    /// <param name="rate">증가율.</param>
    public void SetSuperBonusRate(float rate)
    {
        // Only memory changes: nothing is stored, and InitData sets the rate back to 1.
        superBonusRate = rate;
    }

    #endregion
}
