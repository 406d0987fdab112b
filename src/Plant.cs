/*
 * Drives one basement floor's plant panel. It binds to the PlantData for its floor, wires the buy
 * and upgrade buttons, charges silver for upgrades, and redraws the level, output, stars, grade
 * slider and grade-specific sprites. Init runs lazily from UpdateFrame once the game manager
 * reports it is ready; it creates a PlantStateMachineManager under the game manager, and later
 * UpdateFrame calls are forwarded to that manager. A purchase goes from OnClickBuy or
 * OnClickUpgrade to UpgradePlant, which checks and deducts the cost for the current bulk size,
 * upgrades and saves the data, then refreshes the panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MassiveNumber;

/// <summary>
/// The fields used by the methods are declared at the bottom of the class. plantData and
/// m_stateMachineManager stay null until Init succeeds.
/// </summary>
public class Plant : MonoBehaviour
{
    private bool isInit = false;
    /// <summary>
    /// preGrade and preStar cache the last grade and star that set the slider bounds. Their
    /// starting values 0 and -1 never equal the grade 1, star 0 that PlantData resets to, so the
    /// first UpdateInfoPanel always computes the bounds.
    /// </summary>
    private int preGrade = 0;
    private int preStar = -1;

    public Color sliderNormalColor = new Color32(0x43, 0xfb, 0x62, 255);

    public Color sliderHighlightColor = new Color32(0xfb, 0xa2, 0x43, 255);

    public void OnClickBuy()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectPlantBuy, false);

        // Buying passes the bulk size as the absolute target level, so a plant bought with bulk
        // size 10 reaches level 10.
        UpgradePlant(GenericSingleton<GameSetting>.instance.bulkPurchase);

        // Refreshes which floors are active in the menu after a purchase.
        GenericSingleton<GameManager>.instance.gamePanelMenu.UpdateActiveOfFloors();
    }

    public void OnClickUpgrade()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectPlantUpgrade, false);

        // The target is the current level plus the bulk size; for example, level 12 with bulk size
        // 10 asks for level 22.
        UpgradePlant(plantData.level + GenericSingleton<GameSetting>.instance.bulkPurchase);
    }

    /// <summary>
    /// level is the absolute target level, not an increment. Only bulk sizes 1, 10 and 50 are
    /// accepted; any other size returns without charging or upgrading. The price checked is the
    /// cost precomputed for the bulk size, not one derived from the level argument. When silver is
    /// short, the method returns without refreshing anything.
    /// </summary>
    public void UpgradePlant(int level) 
    {
        if (GenericSingleton<GameSetting>.instance.bulkPurchase == 1)
        {
            if (GenericSingleton<GameManager>.instance.userData.totalSilver < plantData.upgradeSilverCost)
            {
                return;
            }
            else
            {
                GenericSingleton<GameManager>.instance.userData.AddTotalSilver(-plantData.upgradeSilverCost);
            }
        }
        else if(GenericSingleton<GameSetting>.instance.bulkPurchase == 10)
        {
            if (GenericSingleton<GameManager>.instance.userData.totalSilver < plantData.upgradeSilverCostx10)
            {
                return;
            }
            else
            {
                GenericSingleton<GameManager>.instance.userData.AddTotalSilver(-plantData.upgradeSilverCostx10);
            }
        }
        else if (GenericSingleton<GameSetting>.instance.bulkPurchase == 50)
        {
            if (GenericSingleton<GameManager>.instance.userData.totalSilver < plantData.upgradeSilverCostx50)
            {
                return;
            }
            else
            {
                GenericSingleton<GameManager>.instance.userData.AddTotalSilver(-plantData.upgradeSilverCostx50);
            }
        }
        else
        {
            return;
        }


        // Upgrade recomputes grade, star, output and next costs and saves them; the user's total
        // free power is then updated so it reflects the new output.
        plantData.Upgrade(level);
        GenericSingleton<GameManager>.instance.userData.UpdateTotalFreePower();

        UpdateInfoPanel();
        UpdateButtonText();
    }
    
    /// <summary>
    /// The slider covers the levels of the current star. Its minimum is one above the previous
    /// star's threshold, or one above the previous grade's last threshold at star 0; its maximum is
    /// this star's threshold. Example: grade 1's last threshold is 10 and grade 2 has stars_ {0:25,
    /// 1:50}. At grade 2 star 0 the slider runs from 11 to 25, and at star 1 from 26 to 50.
    /// </summary>
    public void UpdateInfoPanel()
    {
        if (plantData.grade != preGrade || plantData.star != preStar)
        {
            int minLevel;

            if (plantData.star == 0)
            {
                if (plantData.grade == 1)
                {
                    // The very first star of grade 1 starts at level 1.
                    minLevel = 1;
                }
                else
                {
                    int lastStar = Enumerable.Max(plantData.gradeConceptDatas[plantData.grade - 1].stars_.Keys, key => key);
                    minLevel = plantData.gradeConceptDatas[plantData.grade - 1].stars_[lastStar] + 1;
                }
            }
            else
            {
                minLevel = plantData.gradeConceptDatas[plantData.grade].stars_[plantData.star - 1] + 1;
            }

            sliderGrade.minValue = minLevel;
            sliderGrade.maxValue = plantData.gradeConceptDatas[plantData.grade].stars_[plantData.star];

            preGrade = plantData.grade;
            preStar = plantData.star;
        }
        
        // The value is clamped to the maximum, so a level past the threshold shows a full bar.
        sliderGrade.value = Mathf.Min(plantData.level, (int)sliderGrade.maxValue);

        string textUnit_Power = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Unit_Power");
        textLevel.text = plantData.level.ToString();
        textCoinMakingTime.text = "+" + plantData.generationPower.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers,
            GenericSingleton<GameSetting>.instance.radixCount,
            GenericSingleton<GameSetting>.instance.displaySymbolCount,
            GenericSingleton<GameSetting>.instance.fractionalPartCount)
            + textUnit_Power;

        // One star image is lit per star earned, counting from the first; for example, star 2
        // lights images 0 and 1 and hides the rest.
        for (int i = 0; i < imageStars.Length; i++)
        {
            if (i < plantData.star)
            {
                imageStars[i].gameObject.SetActive(true);
            }
            else
            {
                imageStars[i].gameObject.SetActive(false);
            }
        }

        // textFloorColors is indexed from grade 1, so it needs at least as many entries as the
        // highest grade.
        textLevel.color = textFloorColors[plantData.grade-1];
        textFloor.color = textFloorColors[plantData.grade - 1];

        // Each grade has its own sprite set, chosen by a name suffix. A missing image reference
        // just skips that sprite.
        if (gradeImage != null)
        {
            gradeImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("FloorPanel_" + (plantData.grade));
        }
        if (orderImage != null)
        {
            orderImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Emotion_Gauge_" + (plantData.grade));
        }
        if (productionImage != null)
        {
            productionImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Gain_Gauge_" + (plantData.grade));
        }
        if(buyImage != null)
        {
            buyImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Upgrade_Btn_Frame_" + (plantData.grade));
        }
        if(upgradeImage != null)
        {
            upgradeImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Upgrade_Btn_Frame_" + (plantData.grade));
        }
    }

    public int floor;

    /// <summary>
    /// Until the game manager is initialised, Init logs an error and returns with isInit still
    /// false, so every UpdateFrame call retries it.
    /// </summary>
    public void Init()
    {
        if (GenericSingleton<GameManager>.instance.IsInit == false)
        {
            Debug.LogError("plant " + floor + " : init fail");
            return;
        }

        plantData = GenericSingleton<GameManager>.instance.userData.GetPlantData(floor);

        // The manager lives on its own GameObject named with the zero-padded floor (floor 7 gives
        // "Plant 00007 State Machine Manager") and is parented to the game manager's transform.
        m_stateMachineManager = new GameObject("Plant " + floor.ToString("D5") + " State Machine Manager").AddComponent<PlantStateMachineManager>();
        m_stateMachineManager.Init(this);
        m_stateMachineManager.SetState(PlantStateIndex.Idle);
        m_stateMachineManager.transform.SetParent(GenericSingleton<GameManager>.instance.transform);

        // The buttons react on PointerDown through an EventTrigger, reusing one that already
        // exists. Each Init call adds another entry, so a second Init would fire the purchase
        // twice; isInit keeps Init to one successful run.
        EventTrigger trigger_buy = buttonBuy.gameObject.GetComponent<EventTrigger>();
        if (trigger_buy == null) { trigger_buy = buttonBuy.gameObject.AddComponent<EventTrigger>(); }
        EventTrigger.Entry entry_buy = new EventTrigger.Entry();
        entry_buy.eventID = EventTriggerType.PointerDown;
        entry_buy.callback.AddListener((eventData) => { OnClickBuy(); });
        trigger_buy.triggers.Add(entry_buy);

        EventTrigger trigger_upgrade = buttonUpgrade.gameObject.GetComponent<EventTrigger>();
        if (trigger_upgrade == null) { trigger_upgrade = buttonUpgrade.gameObject.AddComponent<EventTrigger>(); }
        EventTrigger.Entry entry_upgrade = new EventTrigger.Entry();
        entry_upgrade.eventID = EventTriggerType.PointerDown;
        entry_upgrade.callback.AddListener((eventData) => { OnClickUpgrade(); });
        trigger_upgrade.triggers.Add(entry_upgrade);

        // Floors are labelled with a B prefix, so floor 3 shows "B3".
        textFloor.text = "B" + floor.ToString();
        UpdateInfoPanel();
        UpdateButtonText();

        isInit = true;
    }

    /// <summary>
    /// At level 0 the buy button and its text are updated, otherwise the upgrade button and its
    /// text. Without a PlantUpgradeButton or a text the method returns. The button receives all
    /// three costs, while the label shows only the one matching the bulk size; any other bulk size
    /// leaves the label unchanged.
    /// </summary>
    public void UpdateButtonText()
    {
        PlantUpgradeButton plantUpgradeButton;
        Text textCoin;
        if (plantData.level == 0)
        {
            plantUpgradeButton = buttonBuy.GetComponent<PlantUpgradeButton>();
            textCoin = textBuyCoin;
        }
        else
        {
            plantUpgradeButton = buttonUpgrade.GetComponent<PlantUpgradeButton>();
            textCoin = textUpgradeCoin;
        }

        if (plantUpgradeButton == null || textCoin == null)
        {
            return;
        }

        plantUpgradeButton.SetFloor(plantData.floor);

        plantUpgradeButton.SetNeedSilver(plantData.upgradeSilverCost, plantData.upgradeSilverCostx10, plantData.upgradeSilverCostx50);

        if (GenericSingleton<GameSetting>.instance.bulkPurchase == 1)
        {
            textCoin.text = plantData.upgradeSilverCost.ToString(
                GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                GenericSingleton<GameSetting>.instance.radixCount,
                GenericSingleton<GameSetting>.instance.displaySymbolCount,
                GenericSingleton<GameSetting>.instance.fractionalPartCount);
        }
        else if (GenericSingleton<GameSetting>.instance.bulkPurchase == 10)
        {
            textCoin.text = plantData.upgradeSilverCostx10.ToString(
                GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                GenericSingleton<GameSetting>.instance.radixCount,
                GenericSingleton<GameSetting>.instance.displaySymbolCount,
                GenericSingleton<GameSetting>.instance.fractionalPartCount);
        }
        else if(GenericSingleton<GameSetting>.instance.bulkPurchase == 50)
        {
            textCoin.text = plantData.upgradeSilverCostx50.ToString(
                GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                GenericSingleton<GameSetting>.instance.radixCount,
                GenericSingleton<GameSetting>.instance.displaySymbolCount,
                GenericSingleton<GameSetting>.instance.fractionalPartCount);
        }
    }

    /// <summary>
    /// The first call that gets through Init only initialises; the state machine is updated from
    /// the next call on.
    /// </summary>
    public void UpdateFrame()
    {
        if (true != isInit)
        {
            Init();
            return;
        }

        if (null != m_stateMachineManager)
        {
            m_stateMachineManager.UpdateFrame();
        }
        else
        {
            Debug.LogError("m_stateMachineManager == null");
        }
    }

    /// <summary>
    /// Before Init creates the manager, state changes do nothing and the state queries below return
    /// false.
    /// </summary>
    public void SetState(PlantStateIndex state)
    {
        if (null == m_stateMachineManager ) { return; }
        m_stateMachineManager.SetState(state);
    }

    public bool IsCurrState(PlantStateIndex state)
    {
        if (null == m_stateMachineManager) { return false; }
        return m_stateMachineManager.IsCurrState(state);
    }

    public bool IsPrevState(PlantStateIndex state)
    {
        if (null == m_stateMachineManager) { return false; }
        return m_stateMachineManager.IsPrevState(state);
    }

    /// <summary>
    /// Events raised before Init are dropped silently.
    /// </summary>
    public void OccurEventActionMessage(EventMessage msg, params object[] paramList)
    {
        if (null != m_stateMachineManager)
        {
            m_stateMachineManager.OccurEventActionMessage(msg, paramList);
        }
    }

    // Get Data
    PlantData plantData;

    // UI
    public Button buttonBuy;
    public Text textBuyCoin;
    public Image floorCover;
    public Text textFloor;
    public Text textLevel;
    public Image gradeImage;
    public Image orderImage;
    public Image productionImage;
    public Image buyImage;
    public Image upgradeImage;

    public Button buttonUpgrade;
    public Text textUpgradeCoin;

    public Text textCoinMakingTime;

    public Image imageSatisfaction;
    public Image[] imageStars;
    public Slider sliderOrder;
    public Slider sliderCoinMaking;
    public Slider sliderGrade;

    public Image floorImage;
    public Color[] textFloorColors;

    /// <summary>
    /// Created in Init; null before that.
    /// </summary>
    PlantStateMachineManager m_stateMachineManager;

    public PlantData GetPlantData()
    {
        return plantData;
    }
}
