/*
 * Shows one reinforcement category in the list and handles buying its next step. setData records
 * the type and category and fills the texts from the next step, or from the last one once none
 * remains. Update then polls every frame whether the player can afford that step and toggles the
 * buy button. A click repeats the check, pays with idea for Basic or gold for Advance, applies the
 * step's effect value to user data, recalculates part timers, rooms, plants and power, and only
 * then stores the new level and redraws.
 */
using System.Collections.Generic;
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;

public class ReinforceItem : MonoBehaviour
{
    //아이콘 이미지
    [SerializeField] private Image icon = null;
    //제목
    [SerializeField] private Text title = null;
    //설명
    [SerializeField] private Text description = null;
    //해금 조건
    [SerializeField] private Text condition = null;
    //효과 설명
    [SerializeField] private Text effect = null;
    //강화 비용 아이콘 이미지
    [SerializeField] private Image rewardIcon = null;
    //강화 슬롯 아이디어 아이콘
    [SerializeField] private Sprite rewardIconIdea = null;
    //강화 슬롯 골드 아이콘
    [SerializeField] private Sprite rewardIconGold = null;
    //강화 버튼
    [SerializeField] private Button rewardButton = null;
    //강화 버튼 활성화 시 이미지
    [SerializeField] private Sprite rewardButtonOnImage = null;
    //강화 버튼 비활성화 시 이미지
    [SerializeField] private Sprite rewardButtonOffImage = null;
    //강화 비용(아이디어 또는 골드)
    [SerializeField] private Text reward = null;

    /// <summary>
    /// Both keep their defaults until setData runs; Update treats NONE or category 0 as not yet
    /// assigned and does nothing.
    /// </summary>
    private ReinforceType type;
    private int category;

    private void Start()
    {
        // Registered once; the same handler serves every purchase this item makes.
        rewardButton.onClick.AddListener(onRewardClicked);
    }

    private void Update()
    {
        if (type == ReinforceType.NONE || category == 0)
            return;

        // Saved level plus one is the step to buy next, e.g. level 0 means step 1 is next.
        var currentLevel = GameManager.instance.userData.reinforces.GetLevel(type, category) + 1;
        // No next step means the category is maxed, so the button is switched off for good.
        if (!GameManager.instance.userData.reinforces.units[type][category].ContainsKey(currentLevel))
        {
            if (rewardButton.enabled)
            {
                rewardButton.GetComponent<Image>().sprite = rewardButtonOffImage;
                // Disabling the Button component stops it from receiving clicks; the sprite swap
                // shows that state, and both run only when the state changes.
                rewardButton.enabled = false;
            }
            return;
        }

        // Recomputed each frame from the shared user data, so the button follows balance changes
        // made anywhere else.
        var currentValue = getCurrentValue();
        var targetValue = GameManager.instance.userData.reinforces.units[type][category][currentLevel].purchaseAmount_;
        var currentEnableValue = getCurrentEnableValue();
        var targetEnableValue = GameManager.instance.userData.reinforces.units[type][category][currentLevel].enableAmount_;

        // Basic needs only enough idea; Advance needs enough gold plus a know-how total at or
        // above the step's unlock amount.
        if (currentValue >= targetValue && ((type == ReinforceType.Basic) || (type == ReinforceType.Advance && currentEnableValue >= targetEnableValue)))
        {
            if (!rewardButton.enabled)
            {
                rewardButton.GetComponent<Image>().sprite = rewardButtonOnImage;
                rewardButton.enabled = true;
            }
        }
        else
        {
            if (rewardButton.enabled)
            {
                rewardButton.GetComponent<Image>().sprite = rewardButtonOffImage;
                rewardButton.enabled = false;
            }
        }
    }

    public void setData(ReinforceType type, int category, int level)
    {
        //강화 타입과 카테고리 저장
        this.type = type;
        this.category = category;

        Dictionary<int, ReinforceConceptData> units = GameManager.instance.userData.reinforces.units[type][category];
        // level counts purchased steps, so step level+1 is the next purchase; once it does not
        // exist the last step is shown instead, e.g. with steps 1 to 5 and level 5, step 5 is
        // shown alongside MAX.
        ReinforceConceptData unit = units.ContainsKey(level + 1) ? units[level + 1] : units[level];
        title.text = unit.title_;
        description.text = unit.description_;
        effect.text = unit.effect_;

        switch (type)
        {
            case ReinforceType.Basic:
                rewardIcon.sprite = rewardIconIdea;
                condition.text = string.Empty;
                break;
            case ReinforceType.Advance:
                rewardIcon.sprite = rewardIconGold;
                // Only Advance shows an unlock condition, formatted with the game's large-number
                // display settings.
                condition.text = $"노하우 {unit.enableAmount_.ToString(GameSetting.instance.symbolOfNumbers, GameSetting.instance.radixCount, GameSetting.instance.displaySymbolCount, GameSetting.instance.fractionalPartCount)}이상";
                break;
        }

        // Same next-step test as above: the cost is shown while a step remains, otherwise MAX.
        if (units.ContainsKey(level + 1))
        {
            reward.text = unit.purchaseAmount_.ToString(GameSetting.instance.symbolOfNumbers, GameSetting.instance.radixCount, GameSetting.instance.displaySymbolCount, GameSetting.instance.fractionalPartCount);
        }
        else
        {
            reward.text = "MAX";
        }
    }

    private void onRewardClicked()
    {
        EffectPlayer.instance.Play(GameSetting.instance.effectCommonClick);

        var currentLevel = GameManager.instance.userData.reinforces.GetLevel(type, category) + 1;
        // Effect value and cost both come from the step being bought; indexing it relies on Update
        // having disabled the button once no next step exists, since the indexer would throw
        // otherwise.
        var targetEffectValue = GameManager.instance.userData.reinforces.units[type][category][currentLevel].effectValue_;
        var targetAmount = GameManager.instance.userData.reinforces.units[type][category][currentLevel].purchaseAmount_;

        var currentValue = getCurrentValue();
        var targetValue = GameManager.instance.userData.reinforces.units[type][category][currentLevel].purchaseAmount_;
        var currentEnableValue = getCurrentEnableValue();
        var targetEnableValue = GameManager.instance.userData.reinforces.units[type][category][currentLevel].enableAmount_;

        // Repeats the Update test so a purchase cannot go through if the balance or know-how
        // dropped since the last frame.
        if (!(currentValue >= targetValue && ((type == ReinforceType.Basic) || (type == ReinforceType.Advance && currentEnableValue >= targetEnableValue))))
            return;

        switch (type)
        {
            //게임 재시작 시 설정되기 때문에
            //실시간으로 영향을 끼치는 경우에만 여기에 호출
            case ReinforceType.Basic:
                // The cost is taken by adding its negative.
                GameManager.instance.userData.AddTotalIdea(-targetAmount);

                switch (category)
                {
                    case 1:
                        GameManager.instance.userData.SetReinforceBasicPartTimerProcessingSpeedPerOrderBonusRate(targetEffectValue);
                        break;
                    case 2:
                        GameManager.instance.userData.SetReinforceBasicSilverIncomeBonusRate(targetEffectValue);
                        break;
                    case 3:
                        GameManager.instance.userData.SetReinforceBasicPowerGenerationBonusRate(targetEffectValue);
                        break;
                    // Categories 4 to 8 each cover six floors, floors 6×(category−4)+1 through
                    // 6×(category−3), e.g. category 6 sets floors 13 to 18.
                    case 4:
                        for (int i = 1; i <= 6; i++)
                        {
                            GameManager.instance.userData.SetReinforceBasicFloorSilverIncomeBonusRate(targetEffectValue, i);
                        }
                        break;
                    case 5:
                        for (int i = 7; i <= 12; i++)
                        {
                            GameManager.instance.userData.SetReinforceBasicFloorSilverIncomeBonusRate(targetEffectValue, i);
                        }
                        break;
                    case 6:
                        for (int i = 13; i <= 18; i++)
                        {
                            GameManager.instance.userData.SetReinforceBasicFloorSilverIncomeBonusRate(targetEffectValue, i);
                        }
                        break;
                    case 7:
                        for (int i = 19; i <= 24; i++)
                        {
                            GameManager.instance.userData.SetReinforceBasicFloorSilverIncomeBonusRate(targetEffectValue, i);
                        }
                        break;
                    case 8:
                        for (int i = 25; i <= 30; i++)
                        {
                            GameManager.instance.userData.SetReinforceBasicFloorSilverIncomeBonusRate(targetEffectValue, i);
                        }
                        break;
                }
                break;

            case ReinforceType.Advance:
                GameManager.instance.userData.AddTotalGold(-targetAmount);

                switch (category)
                {
                    case 1:
                        GameManager.instance.userData.SetReinforceAdvanceSilverIncomeBonusRate(targetEffectValue);
                        break;
                    case 2:
                        GameManager.instance.userData.SetReinforceAdvancePowerGenerationBonusRate(targetEffectValue);
                        break;
                    case 3:
                        // The float effect is cast to a whole slot count, which truncates, e.g.
                        // 2.9 becomes 2.
                        GameManager.instance.userData.SetReinforceAdvanceAdditionalPartTimerSlotCount((int)targetEffectValue);
                        break;
                    case 4:
                        GameManager.instance.userData.SetReinforceAdvanceOrderOutputRateDecreaseBonusRate(targetEffectValue);
                        break;
                    case 5:
                        GameManager.instance.userData.SetReinforceAdvanceOrderOutputRateIncreaseBonusRate(targetEffectValue);
                        break;
                    case 6:
                        GameManager.instance.userData.SetReinforceAdvanceSilverIncomeFrequencyDecreaseBonusRate(targetEffectValue);
                        break;
                    case 7:
                        GameManager.instance.userData.SetReinforceAdvanceSilverCostReduceBonusRate(targetEffectValue);
                        break;
                    case 8:
                        GameManager.instance.userData.SetReinforceAdvanceBreakIncomeRateIncreaseBonusRate(targetEffectValue);
                        break;
                }
                // Only Advance purchases save here: a GoldUse save first, then an AutoSave only if
                // that one reports success.
                CloudPlayerPrefs.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.GoldUse, null,
                    (saveSuccess) =>
                    {
                        if (saveSuccess)
                        {
                            CloudPlayerPrefs.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave);
                        }
                    });
                break;
        }

        // Recomputes slot counts, reapplies each part timer's current level and experience, and
        // re-upgrades every room and plant to its current level, so the new bonus rates reach
        // their stored values.
        GameManager.instance.userData.UpdatePartTimerSlotCount();
        var partTimerDatas = GameManager.instance.userData.GetAllPartTimerDatas();
        // With no part timer data this step is skipped and the rooms and plants are still
        // refreshed.
        if (partTimerDatas != null)
            foreach (PartTimerData data in partTimerDatas.Values)
                data.SetLevel(data.level, data.experience);
        foreach (Room room in GameManager.instance.rooms)
        {
            room.GetRoomData().Upgrade(room.GetRoomData().level);
            room.UpdateInfoPanel();
            room.UpdateButtonText();
        }
        foreach (Plant plant in GameManager.instance.plants)
        {
            plant.GetPlantData().Upgrade(plant.GetPlantData().level);
            plant.UpdateInfoPanel();
            plant.UpdateButtonText();
        }
        GameManager.instance.userData.UpdateTotalFreePower();

        // The level is saved only after every effect is applied; setData with the new level then
        // shows the following step or MAX.
        GameManager.instance.userData.reinforces.SetLevel(type, category, currentLevel);
        setData(type, category, currentLevel);
    }
    
    /// <summary>
    /// Balance the cost is paid from: idea for Basic, gold for Advance, zero for any other type.
    /// </summary>
    private BigInteger getCurrentValue()
    {
        switch (type)
        {
            case ReinforceType.Basic:
                return GameManager.instance.userData.totalIdea;
            case ReinforceType.Advance:
                return GameManager.instance.userData.totalGold;
            default:
                return BigInteger.Zero;
        }
    }

    /// <summary>
    /// Only Advance has an unlock threshold, so every other type yields zero.
    /// </summary>
    private BigInteger getCurrentEnableValue()
    {
        switch (type)
        {
            case ReinforceType.Advance:
                return GameManager.instance.userData.totalKnowhow;
            default:
                return BigInteger.Zero;
        }
    }
}
