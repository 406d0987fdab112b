/*
 * Holds one floor's room progress and derives all of its economy numbers from the level. The
 * constructor flattens the per-grade star tables into a lookup from level threshold to grade and
 * star, then calls Reset. Upgrade sets a level and SetData recomputes interval, income, costs and
 * power, reading bonuses from the shared user data. Upgrade then records any grades gained and
 * saves the room. Part-timers sit in partTimerDatas keyed by slot index; adding or removing one
 * re-runs Upgrade at the current level so tip bonuses apply, then refreshes this floor's room
 * displays and the part-timer settings screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MassiveNumber;

/// <summary>
/// 룸 데이터
/// </summary>
[System.Serializable]
public class RoomData
{
    //-----------------------------------
    // JSON 파일 추출 제외
    //-----------------------------------
    //레벨 별 정보
    private Dictionary<int, KeyValuePair<int, int>> levelConceptDatas;
    
    /// <summary>
    /// Grade, star and level set below are overwritten by Reset, which makes grade 1;
    /// partTimerSlotCount must be set before Reset because Reset's slot loop reads it.
    /// </summary>
    public RoomData(
        int floor,
        RoomConceptData roomConceptData, 
        Dictionary<int, GradeConceptData> gradeConceptDatas,
        Dictionary<int, PartTimerData> partTimerDatas = null)
    {
        this.floor = floor;
        this.grade = 0;
        this.star = 0;
        this.level = 0;
        this.roomConceptData = roomConceptData;
        this.gradeConceptDatas = gradeConceptDatas;    
        

        //레벨업에 따른 등급과 별 정보를 딕셔너리 형태로 구성
        this.levelConceptDatas = new Dictionary<int, KeyValuePair<int, int>>();
        foreach (var gradeConceptData in this.gradeConceptDatas)
        {
            foreach (var starConceptData in gradeConceptData.Value.stars_)
            {
                // Key is the level threshold for that grade and star; e.g. grade 2 with stars_
                // {0:10, 1:20} adds 10 → (2,0) and 20 → (2,1). A threshold repeated anywhere makes
                // Dictionary.Add throw.
                this.levelConceptDatas.Add(starConceptData.Value, new KeyValuePair<int, int>(gradeConceptData.Key, starConceptData.Key));
            }
        }
        //--

        this.partTimerDatas = partTimerDatas ?? new Dictionary<int, PartTimerData>();
        this.partTimerSlotCount = 1;

        this.Reset();
    }
    
    private RoomData()
    {
    }
    //-----------------------------------

    //층 변수
    public int floor { get; private set; }
    //등급
    public int grade { get; private set; }
    //별
    public int star { get; private set; }
    //레벨
    public int level { get; private set; }

    //룸 컨셉 데이터
    public RoomConceptData roomConceptData { get; private set; }
    //등급 컨셉 데이터
    public Dictionary<int, GradeConceptData> gradeConceptDatas { get; private set; }

    public Dictionary<int, PartTimerData> partTimerDatas { get; private set; }

    //파트타이머 갯수
    public int partTimerSlotCount { get; set; }

    //등급 + 별 누적 수
    public int accumulateStar { get; private set; }

    //실버 획득 시간
    public float silverIncomeFrequency { get; private set; }
    //실버 획득 시간 보너스 변수
    public float silverIncomeFrequencyBonusRate { get; private set; }
    /// <summary>
    /// Number of star steps past the point where halving the start interval truncates to zero;
    /// SetData turns it into a 2^n income multiplier.
    /// </summary>
    public int silverIncomeFrequencyMultiplyValue { get; private set; }

    /// <summary>
    /// Set only by the two-argument Upgrade; Reset puts it back to 1.
    /// </summary>
    public int silverIncomeMultiply { get; private set; }

    //시간당 증가하는 실버량
    public BigInteger silverIncomePerFrequency { get; private set; }
    //분당 증가하는 실버량
    public BigInteger silverIncomePerSeconds { get; private set; }

    //매장 강화 비용 실버(x1)
    public BigInteger upgradeSilverCost { get; private set; }
    //매장 강화 비용 실버(x10)
    public BigInteger upgradeSilverCostx10 { get; private set; }
    //매장 강화 비용 실버(x50)
    public BigInteger upgradeSilverCostx50 { get; private set; }
    /// <summary>
    /// Percentage applied to the silver upgrade costs, 100 meaning unchanged.
    /// </summary>
    public float silverCostBonusRate { get; private set; }

    //매장 강화 비용 전력(x1)
    public BigInteger upgradePowerCost { get; private set; }
    //매장 강화 비용 전력(x10)
    public BigInteger upgradePowerCostx10 { get; private set; }
    //매장 강화 비용 전력(x50)
    public BigInteger upgradePowerCostx50 { get; private set; }

    //평시 전력
    public BigInteger consumePower { get; private set; }

    //강화 계수
    public int reinforceCalibrationValue{ get; private set; }

    //실버 획득량 보너스
    public BigDecimal silverIncomeBonusRate { get; private set; }
    //손님 1명 당 획득 가능한 실버
    public BigInteger orderSilverOutput { get; private set; }

    //손님 이동 주기 배율
    public float orderOutputRate { get; set; }
    //손님 이동 주기 보너스
    public float orderOutputBonusRate { get; private set; }
    
    /// <summary>
    /// Within this class only Reset writes it, setting it to 0.
    /// </summary>
    public int currentOrderCount { get; set; }

    //작업 실행
    public void Reset()
    {
        // Returns the room to level 0 and grade 1 with no income; the cost values below are
        // SetData's formulas evaluated at level 0.
        this.currentOrderCount = 0;

        this.grade = 1;
        this.star = 0;
        this.level = 0;
        this.accumulateStar = 0;

        this.silverIncomeFrequency = 1;
        this.silverIncomeFrequencyBonusRate = 100;
        this.reinforceCalibrationValue = 1;
        this.silverIncomeBonusRate = 100;

        this.silverIncomePerFrequency = 0;
        this.silverIncomePerSeconds = 0;
        this.silverIncomeMultiply = 1;      //배율 초기화

        // A power of 0 is 1, so the single-upgrade cost is just the start cost; the x10 and x50
        // lines use SetData's exponents with nextLevel 0.
        this.upgradeSilverCost = this.roomConceptData.startUpgradeSilverCost_ * (BigDecimal)System.Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["매장 강화 비용 수식 상수"], 0);
        this.upgradeSilverCostx10 = this.roomConceptData.startUpgradeSilverCost_ * (BigDecimal)(System.Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["10배 적용 매장 강화 비용 수식 상수"], 9) * 6.01877);
        this.upgradeSilverCostx50 = this.roomConceptData.startUpgradeSilverCost_ * (BigDecimal)(System.Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["50배 적용 매장 강화 비용 수식 상수"], 49) * 7.433771448);
        this.silverCostBonusRate = 100;

        // SetData's power-difference formula at level 0 gives 1, 10 and 50*(1+49/10) = 250 times
        // the start power.
        this.upgradePowerCost = this.roomConceptData.startConsumePower_ * 1;
        this.upgradePowerCostx10 = this.roomConceptData.startConsumePower_ * 10;
        this.upgradePowerCostx50 = this.roomConceptData.startConsumePower_ * 250;

        this.consumePower = 0;
        this.orderSilverOutput = 0;
        this.orderOutputRate = this.roomConceptData.orderOutputRate_;
        this.orderOutputBonusRate = 100;

        // Removes slot keys 0 to partTimerSlotCount-1, including any from a dictionary passed to
        // the constructor; those keys stay absent until AddPartTimerSlot adds them.
        for (int slot = 0; slot < this.partTimerSlotCount; ++slot)
        {
            this.RemovePartTimerSlot(slot);
        }
    }

    //매장 강화
    public void Upgrade(int nextLevel)
    {
        // Grade is captured before SetData so the amount added is the number of grades gained;
        // re-running at the same level adds 0 unless the grade changes.
        int CurGrade = grade;
        SetData(nextLevel);

        GenericSingleton<GameManager>.instance.userData.AddTotalUpgradeRoomGradeCount(grade-CurGrade);
        GenericSingleton<DataController>.instance.SaveRoomData(this);
    }

    //배율을 이용한 매장 강화
    public void Upgrade(int nextLevel, int multiValue)
    {
        // multiValue 1 to 4 chooses the silver multiplier before SetData uses it; any other value
        // keeps the previous multiplier.
        int CurGrade = grade;

        //배율 1,2,3,4에 맞게 실버 배율 설정
        if (multiValue == 1)
        {
            this.silverIncomeMultiply = 1;
        }
        else if (multiValue == 2)
        {
            this.silverIncomeMultiply = (int)GenericSingleton<ConstantValueManager>.instance["룸 배율 실버"];
        }
        else if (multiValue == 3)
        {
            this.silverIncomeMultiply = (int)GenericSingleton<ConstantValueManager>.instance["룸 배율 골드"];
        }
        else if (multiValue == 4)
        {
            this.silverIncomeMultiply = (int)GenericSingleton<ConstantValueManager>.instance["룸 배율 플래티넘"];
        }

        SetData(nextLevel);

        GenericSingleton<GameManager>.instance.userData.AddTotalUpgradeRoomGradeCount(grade - CurGrade);
        GenericSingleton<DataController>.instance.SaveRoomData(this);
    }

    //룸 정보 세팅
    private void SetData(int nextLevel)
    {
       
        // Defaults to the top grade and its top star, kept when nextLevel is above every
        // threshold.
        int nextGrade = this.gradeConceptDatas.Keys.Max(key=> key);
        int nextStar = this.gradeConceptDatas[nextGrade].stars_.Keys.Max(key=> key);

        // Thresholds are scanned in ascending order and the first at or above nextLevel wins; e.g.
        // with 10 → (1,1) and 20 → (1,2), level 15 gets grade 1, star 2.
        foreach (var levelData in this.levelConceptDatas.OrderBy(entry => { return entry.Key; }))
        {
            if (nextLevel <= levelData.Key)
            {
                nextGrade = levelData.Value.Key;
                nextStar = levelData.Value.Value;
                break;
            }
        }

        this.grade = nextGrade;
        this.star = nextStar;
        this.level = nextLevel;
        // Counts stars across grades as if every grade had as many stars as this grade's top star
        // key plus one; e.g. grade 3, star 2, top key 4 gives (3-1)*5+2 = 12.
        this.accumulateStar = ((nextGrade-1) * (this.gradeConceptDatas[nextGrade].stars_.Keys.Max(key => key) + 1)) + nextStar;
        
        //시간당 실버 획득량을 계산
        this.silverIncomeFrequency = this.roomConceptData.startSilverIncomeFrequency_ / (float)System.Math.Pow(2f, this.accumulateStar);   
        
        //소수점 반올림
        this.silverIncomeFrequency = (int)(this.silverIncomeFrequency + 0.5f);

        // The interval halves for each accumulated star and is rounded to the nearest whole
        // number; e.g. start 60 with 3 stars gives 7.5, rounded to 8, with a floor of 1. This
        // value only feeds reinforceCalibrationValue, because the interval is recomputed further
        // down.
        if (this.silverIncomeFrequency < 1f) this.silverIncomeFrequency = 1f;


        // 주기가 0이 되면 곱셈기과 1회 증가 하기 시작함.
        {
            // Finds the first i at which the start interval divided by 2^i truncates to 0; e.g.
            // start 60 reaches 60/64 = 0 at i = 6. If it never reaches 0, i ends at
            // accumulateStar+1.
            int i = 0;
            for (; i <= this.accumulateStar; i++)
            {
                int result = (int)(this.roomConceptData.startSilverIncomeFrequency_ / (int)(System.Math.Pow(2, i) + 0.5d));
                if (result == 0)
                {
                    break;
                }
            }
            this.silverIncomeFrequencyMultiplyValue = 0;
            // Stars past that point become doublings of income; e.g. accumulateStar 9 with i 6
            // gives 3. Otherwise the value stays 0.
            if (this.accumulateStar > i)
            {
                this.silverIncomeFrequencyMultiplyValue = this.accumulateStar - i;
            }
        }
        

        // Stars not absorbed by the shorter interval raise income; log2 of the rounded interval is
        // truncated, e.g. 12 stars with interval 8 gives 12 - 3 = 9. The result is at least 1.
        this.reinforceCalibrationValue = this.accumulateStar - (int)System.Math.Log(this.silverIncomeFrequency, 2);
        if (this.reinforceCalibrationValue < 1)
        {
            this.reinforceCalibrationValue = 1;
        }
        //-----------------------------------
        //이하 실버 생산 보너스 계산
        this.silverIncomeBonusRate = 100;

        //강화 보너스 추가
        this.silverIncomeBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceBasicSilverIncomeBonusRate;
        this.silverIncomeBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceBasicFloorSilverIncomeBonusRate[this.floor];
        this.silverIncomeBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceAdvanceSilverIncomeBonusRate;

        // 노하우 업그레이드로 늘어난 레벨에 대해 층별 실버 생산량 보너스
        this.silverIncomeBonusRate += GenericSingleton<GameManager>.instance.userData.totalKnowhow * 0.1f;

        // The additive bonuses, including 0.1 per point of total knowhow, are summed first, and
        // only then is the sum multiplied by the marketing and super rates.
        this.silverIncomeBonusRate *= GenericSingleton<GameManager>.instance.userData.marketingAllBonusRate;
        this.silverIncomeBonusRate *= GenericSingleton<GameManager>.instance.userData.superBonusRate;
        //-----------------------------------

        //파트타이머에 따른 팁 획득량을 계산
        float tipGainRate = 0f;

        // Only occupied slots add their tip rate; the sum raises orderSilverOutput further down,
        // not the per-interval income.
        foreach (var partTimer in this.partTimerDatas)
        {
            if (!partTimer.Value.isEmpty)
            {
                tipGainRate += partTimer.Value.tipGainRate;
            }
        }
        //파트타이머에 따른 팁 획득량을 계산 - END

        //층별 시간당 획득량 설정
        this.silverIncomePerFrequency = this.roomConceptData.startSilverIncome_ * (nextLevel * this.reinforceCalibrationValue * (this.silverIncomeBonusRate / 100) * (BigDecimal)System.Math.Pow(2, this.silverIncomeFrequencyMultiplyValue ))* this.silverIncomeMultiply;

        //-----------------------------------
        //시간당 실버 획득 시간 보너스 계산
        this.silverIncomeFrequencyBonusRate = 100;

        //강화 보너스 추가
        this.silverIncomeFrequencyBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceAdvanceSilverIncomeFrequencyDecreaseBonusRate;

        // Recomputed with the frequency bonus percentage, replacing the earlier value; e.g. start
        // 60, bonus 80, 3 stars gives 60*0.8/8 = 6, then the same rounding and floor of 1.
        this.silverIncomeFrequency = this.roomConceptData.startSilverIncomeFrequency_ * (this.silverIncomeFrequencyBonusRate / 100) / (float)System.Math.Pow(2f, this.accumulateStar);

        //소수점 반올림
        this.silverIncomeFrequency = (int)(this.silverIncomeFrequency + 0.5f);    

        if (this.silverIncomeFrequency < 1f) this.silverIncomeFrequency = 1f;

        // Per-interval income is start income × level × calibration × bonus% × 2^multiply value ×
        // silverIncomeMultiply. Dividing it by the final interval, which is at least 1, gives the
        // per-second amount.
        this.silverIncomePerSeconds = this.silverIncomePerFrequency / (BigDecimal)this.silverIncomeFrequency;
        //-----------------------------------
        //강화 및 레벨을 올리기 위한 실버 비용 추출
        //이하 실버 강화 비용 보너스 계산
        this.silverCostBonusRate = 100;

        //강화 보너스 추가
        this.silverCostBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceAdvanceSilverCostReduceBonusRate;

        // Every silver cost is scaled by silverCostBonusRate/100; the x10 and x50 costs raise the
        // constant to nextLevel+9 or nextLevel+49 and apply a fixed factor instead of summing each
        // step.
        this.upgradeSilverCost = this.roomConceptData.startUpgradeSilverCost_ * (BigDecimal)System.Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["매장 강화 비용 수식 상수"], nextLevel) * (BigDecimal)(silverCostBonusRate / 100);
        this.upgradeSilverCostx10 = this.roomConceptData.startUpgradeSilverCost_ * (BigDecimal)(System.Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["10배 적용 매장 강화 비용 수식 상수"], nextLevel + 9) * 6.01877) * (BigDecimal)(silverCostBonusRate / 100);
        this.upgradeSilverCostx50 = this.roomConceptData.startUpgradeSilverCost_ * (BigDecimal)(System.Math.Pow((float)GenericSingleton<ConstantValueManager>.instance["50배 적용 매장 강화 비용 수식 상수"], nextLevel + 49) * 7.433771448) * (BigDecimal)(silverCostBonusRate / 100);

        //-----------------------------------
        //강화 및 레벨을 올리기 위한 전력 비용 추출
        this.upgradePowerCost = this.roomConceptData.startConsumePower_ * ((nextLevel + 1) * (1 + ((nextLevel + 1) - 1) / 10) - nextLevel * (1 + (nextLevel - 1) / 10));
        // Power costs are differences of f(L) = L × (1 + (L-1)/10) with integer division, between
        // the target and current level; e.g. level 10 to 11 costs 22 - 10 = 12 times the start
        // power.
        this.upgradePowerCostx10 = this.roomConceptData.startConsumePower_ * ((nextLevel + 10) * (1 + ((nextLevel + 10) - 1) / 10) - nextLevel * (1 + (nextLevel - 1) / 10));
        this.upgradePowerCostx50 = this.roomConceptData.startConsumePower_ * ((nextLevel + 50) * (1 + ((nextLevel + 50) - 1) / 10) - nextLevel * (1 + (nextLevel - 1) / 10));
        // Power in use is f at the new level itself, so each step grows by one unit every ten
        // levels.
        this.consumePower = this.roomConceptData.startConsumePower_ * (nextLevel* (1 + (nextLevel-1)/10));

        //-----------------------------------
        //손님이 가졌던 주문을 해결했을 때 나타날 실버 획득량
        this.orderSilverOutput = this.silverIncomePerSeconds * ((100 + this.roomConceptData.silverOutputRatePerOrder_ + tipGainRate) / 100);

        //-----------------------------------
        //손님 이동주기 보너스 추가
        this.orderOutputBonusRate = 100;

        //강화 보너스 추가
        this.orderOutputBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceAdvanceOrderOutputRateDecreaseBonusRate;
        this.orderOutputBonusRate += GenericSingleton<GameManager>.instance.userData.reinforceAdvanceOrderOutputRateIncreaseBonusRate;

        // The decrease and increase bonuses both add to one percentage that scales the concept's
        // base rate; e.g. 70 gives 0.7 times the base.
        this.orderOutputRate = this.roomConceptData.orderOutputRate_ * (this.orderOutputBonusRate / 100);
    }

    /// <summary>
    /// Adds an empty entry only for slots below partTimerSlotCount; Dictionary.Add throws if the
    /// slot key already exists.
    /// </summary>
    public void AddPartTimerSlot(int slot)
    {
        if (slot < this.partTimerSlotCount)
        {
            //파트타이머 슬롯만 추가            
            this.partTimerDatas.Add(slot, new PartTimerData());
        }
    }

    /// <summary>
    /// Removes only slots below partTimerSlotCount; Dictionary.Remove ignores a missing key.
    /// </summary>
    public void RemovePartTimerSlot(int slot)
    {
        if (slot < this.partTimerSlotCount)
        {
            //파트타이머 슬롯만 삭제
            this.partTimerDatas.Remove(slot);            
        }
    }

    /// <summary>
    /// Indexing partTimerDatas[slot] requires the slot key to exist; the method exits when the slot
    /// is out of range or already holds this exact instance.
    /// </summary>
    public void AddPartTimer(int slot, PartTimerData partTimerData)
    {
        //주어진 데이터가 이미 해당 층, 슬롯에 있거나
        //슬롯 수가 모자라면 끝낸다.
        if (slot >= this.partTimerSlotCount ||
            this.partTimerDatas[slot] == partTimerData)
        {
            return;
        }

        // Floor above 0 and slot 0 or more marks a part-timer already placed in a room, this one
        // included, so it is first taken out there, leaving an empty entry. Then this slot's
        // occupant is detached with PlaceInSlots(0, -1), the new one is placed and stored, and
        // Upgrade at the same level recomputes tips and saves.
        if (partTimerData.floor > 0 &&
            partTimerData.slot >= 0)
        {
            //다른 층이거나, 이미 사용중이면 뺏어온다.(이전 정보는 파트타이머 셋업에도 저장해야 함.)
            GenericSingleton<GameManager>.instance.userData.GetRoomData(partTimerData.floor).RemovePartTimer(partTimerData);
        }
        
        //해당 슬롯에 파트타이머를 세팅
        //기존에 슬롯의 파트타이머 슬롯을 끊고
        this.partTimerDatas[slot].PlaceInSlots(0, -1);

        //넣을 파트타이머를 떼어내서 인벤토리로 넣는다.
        partTimerData.PlaceInSlots(this.floor, slot);

        //파트 타이머 목록에 넣음
        this.partTimerDatas[slot] = partTimerData;

        //-----------------------------------
        //매장 정보 갱신
        this.Upgrade(this.level);

        //-----------------------------------
        //매장 디스플레이 갱신
        GenericSingleton<GameManager>.instance.rooms.Where(room => room.floor == this.floor).ToList().ForEach(room => { room.UpdatePartTimerSlot(); });
        //매장 디스플레이 갱신 - END

        if (GenericSingleton<GameManager>.instance != null &&
            GenericSingleton<GameManager>.instance.partTimerSetting != null)
        {
            // These reloads run after the data and room displays are updated so the settings
            // screen shows the new placement; they are skipped when no settings screen exists.
            GenericSingleton<GameManager>.instance.partTimerSetting.LoadFromCurrentRoomData();
            GenericSingleton<GameManager>.instance.partTimerSetting.LoadPartTimerInventory();
        }
        //-----------------------------------
    }

    /// <summary>
    /// Acts only when the part-timer's floor and slot point at this room and that slot holds this
    /// exact instance; otherwise nothing changes.
    /// </summary>
    public void RemovePartTimer(PartTimerData partTimerData)
    {
        //해당 층에 없거나 슬롯에 데이터가 없으면
        //슬롯 수가 모자라면 끝낸다.
        if (this.floor != partTimerData.floor ||
            partTimerData.slot < 0 ||
            this.partTimerDatas[partTimerData.slot] != partTimerData)
        {
            return;
        }

        //넣을 파트타이머를 떼어낸다.
        int slot = partTimerData.slot;
        // The slot is read before PlaceInSlots(0, -1) clears it; the freed slot then gets a new
        // empty entry so the key stays present.
        partTimerData.PlaceInSlots(0, -1);

        //파트 타이머 목록에서 넣는다
        this.partTimerDatas[slot] = new PartTimerData();

        //-----------------------------------
        //매장 정보 갱신
        this.Upgrade(this.level);

        //-----------------------------------
        //매장 디스플레이 갱신
        GenericSingleton<GameManager>.instance.rooms.Where(room => room.floor == this.floor).ToList().ForEach(room => { room.UpdatePartTimerSlot(); });
        //매장 디스플레이 갱신 - END

        if (GenericSingleton<GameManager>.instance != null &&
            GenericSingleton<GameManager>.instance.partTimerSetting != null)
        {
            GenericSingleton<GameManager>.instance.partTimerSetting.LoadFromCurrentRoomData();
            GenericSingleton<GameManager>.instance.partTimerSetting.LoadPartTimerInventory();
        }
        //-----------------------------------
    }
}
