/*
 * Drives the detail panel for one part-timer. setDetail fills its texts, stat sliders and
 * experience bar, and also stores the part-timer that the other methods read. Three tab buttons
 * switch between the story, costume and reinforce scroll views. The reinforce view reuses a fixed
 * set of row objects found in Awake, which loadReinforceInventory fills with other part-timers of
 * the same concept. Reinforce merges one of them in, shows a result popup, upgrades the room the
 * part-timer is placed in, and rebuilds the list. loadReinforceInventory reads partTimerData, so
 * setDetail must run before Start, OnEnable or the reinforce tab reloads the list.
 */
using System.Collections.Generic;
using System.Linq;
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;

public class PartTimerDetail : MonoBehaviour
{
    /// <summary>
    /// Set only by setDetail and cleared by OnReturn. The return, fire, reinforce and list-building
    /// actions all act on it.
    /// </summary>
    PartTimerData partTimerData;
    /// <summary>
    /// Stays false until Start finishes, which lets OnEnable skip the first activation.
    /// </summary>
    bool isStarted;

    [SerializeField]
    Text partTimerName;
    [SerializeField]
    Text levelText;
    [SerializeField]
    Text agility;
    [SerializeField]
    Text charm;
    [SerializeField]
    Text luck;
    [SerializeField]
    Text skill;
    [SerializeField]
    Text expNow;
    [SerializeField]
    Text expMax; // 경험치

    [SerializeField]
    Slider dexSlider;
    [SerializeField]
    Slider chaSlider;
    [SerializeField]
    Slider lukSlider;
    [SerializeField]
    Slider proSlider;
    [SerializeField]
    Slider expSlider;
    [SerializeField]
    Text orderProcessingFrequency; // 조리 시간
    [SerializeField]
    Text tipGainRate; // 팁
    [SerializeField]
    Text criticalGainRate; // 크리
    [SerializeField]
    Text orderExperienceRate; // 순수 경험치
    [SerializeField]
    Image image_ = null; //이미지

    GameObject storyTab;
    GameObject reinforceTab;
    GameObject costumTab;

    /// <summary>
    /// The row objects and their components share the same indices. Both lists are filled once in
    /// Awake, one entry per possible slot.
    /// </summary>
    List<GameObject> reinforceListItems;
    List<PTReinForceListItem> reinforceListItemDatas;

    /// <summary>
    /// Rebuilt from the full inventory on every list refresh.
    /// </summary>
    List<PartTimerData> reinforceInventory;

    public void Awake()
    {
        transform.Find("Panel/ReturnButton").GetComponent<Button>().onClick.AddListener(OnReturn);
        transform.Find("Panel/FiredButton").GetComponent<Button>().onClick.AddListener(OnFired);
        transform.Find("Panel/TabButtonsPanel/Button1").GetComponent<Button>().onClick.AddListener(SelectStoryTab);
        transform.Find("Panel/TabButtonsPanel/Button2").GetComponent<Button>().onClick.AddListener(SelectCostumTab);
        transform.Find("Panel/TabButtonsPanel/Button3").GetComponent<Button>().onClick.AddListener(SelectReinforceTab);
        storyTab = transform.Find("Panel/ScrollView_Story").gameObject;
        costumTab = transform.Find("Panel/ScrollView_Costum").gameObject;
        reinforceTab = transform.Find("Panel/ScrollView_Reinforce").gameObject;

        reinforceInventory = new List<PartTimerData>();

        reinforceListItems = new List<GameObject>();
        reinforceListItemDatas = new List<PTReinForceListItem>();
        // Rows are expected to exist in the prefab as "PartTimerUI_ReinforceListSlot (i)" for
        // every i below partTimerMaximumSlotCount. A missing one makes Find return null and the
        // lookup throw.
        for(int i=0; i<GenericSingleton<GameManager>.instance.userData.partTimerMaximumSlotCount; i++)
        {
            var listitem = reinforceTab.transform.Find("Viewport/Content/PartTimerUI_ReinforceListSlot (" + i + ")").gameObject;
            reinforceListItems.Add(listitem);
            reinforceListItemDatas.Add(listitem.GetComponent<PTReinForceListItem>());
        }
    }

    public void Start()
    {
        loadReinforceInventory();

        isStarted = true;
    }

    /// <summary>
    /// Unity runs OnEnable before Start on the first activation, and Start already loads the list.
    /// The flag therefore limits this call to later re-openings, so the list picks up inventory
    /// changes made while the panel was hidden.
    /// </summary>
    public void OnEnable()
    {
        // 처음 생성될 때는 Start에서 불러오므로 여기서는 실행하지 않는다
        if(isStarted)
        {
            loadReinforceInventory();
        }
    }

    /// <summary>
    /// Fills every widget from the given part-timer before storing it, so the popup callbacks in
    /// Reinforce can call it again to refresh after a merge.
    /// </summary>
    public void setDetail(PartTimerData pt)
    {
        if(GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean)
        {
            this.partTimerName.text = pt.concept.koreanName_;
        }
        else
        {
            this.partTimerName.text = pt.concept.englishName_;
        }
        this.levelText.text = pt.level.ToString();

        agility.color = stateTextColor(pt.agility);
        charm.color = stateTextColor(pt.charm);
        luck.color = stateTextColor(pt.luck);
        skill.color = stateTextColor(pt.skill);

        agility.text = pt.agility.ToString();
        charm.text = pt.charm.ToString();
        luck.text = pt.luck.ToString();
        skill.text = pt.skill.ToString();

        this.expNow.text = new BigInteger(pt.experience).ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
        this.expMax.text = " / " + new BigInteger(pt.levelConcept.maximumExperience_).ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
        
        // The "####.0" format keeps one decimal with no forced leading zero. 102.5 shows as
        // "102.5" and 0.39 shows as ".4".
        this.orderProcessingFrequency.text = pt.orderProcessingFrequency.ToString("####.0") + " 초";
        this.tipGainRate.text = pt.tipGainRate.ToString("####.0") + " %";
        this.criticalGainRate.text = pt.criticalGainRate.ToString("####.0") + " %";
        this.orderExperienceRate.text = pt.orderExperienceRate.ToString("####.0") + " %";

        // Scales the 0–255 stat range onto 0–100. A stat of 51 gives 20.
        dexSlider.value = pt.agility * 100 / 255f;
        chaSlider.value = pt.charm * 100 / 255f;
        lukSlider.value = pt.luck * 100 / 255f;
        proSlider.value = pt.skill * 100 / 255f;

        BigInteger nowLevelExperience = pt.experience;
        // The level's starting experience is the level maximum minus the experience the level
        // needs. The bar measures progress from that start.
        BigInteger levelStartExperience = (BigInteger)pt.levelConcept.maximumExperience_ - (BigInteger)pt.levelConcept.needExperience_;
        BigInteger levelNeedExperience = pt.levelConcept.needExperience_;

        // EXP Bar Set
        expSlider.value = BigInteger.ToInt64((nowLevelExperience - levelStartExperience) * 10000 / levelNeedExperience) / 100f;

        image_.sprite = TextureManager.loadAtlasOfSprite("MainUI/"+pt.concept.image_);

        this.partTimerData = pt;
    }

    /// <summary>
    /// Clears the stored part-timer before the parent PartTimerSetting closes the panel.
    /// </summary>
    void OnReturn()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        this.partTimerData = null;
        this.transform.parent.GetComponent<PartTimerSetting>().CloseDetailPanel();
    }

    /// <summary>
    /// Hands the current part-timer to the parent's fire panel, which does the firing.
    /// </summary>
    void OnFired()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        this.transform.parent.GetComponent<PartTimerSetting>().OpenFiredPanel(this.partTimerData);
    }

    void SelectStoryTab()
    {
        storyTab.SetActive(true);
        costumTab.SetActive(false);
        reinforceTab.SetActive(false);
    }

    void SelectCostumTab()
    {
        storyTab.SetActive(false);
        costumTab.SetActive(true);
        reinforceTab.SetActive(false);
    }

    /// <summary>
    /// Only this tab refreshes its list on selection, so it always reflects the current inventory.
    /// </summary>
    void SelectReinforceTab()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        storyTab.SetActive(false);
        costumTab.SetActive(false);
        reinforceTab.SetActive(true);

        loadReinforceInventory();
    }

    /// <summary>
    /// Merges the given part-timer into the one on display. ComposeOtherPartTimer takes a list, so
    /// the single part-timer is wrapped in one.
    /// </summary>
    public void Reinforce(PartTimerData pt)
    {
        List<PartTimerData> partTimerDataList = new List<PartTimerData>();
        partTimerDataList.Add(pt);

        // A level gain shows the localized level-up popup with the name and new level. Otherwise a
        // plain completion message is shown. Both OK callbacks redraw the panel through setDetail.
        if (partTimerData.ComposeOtherPartTimer(partTimerDataList) == true)
        {
            var ptName = "";
            if(GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean)
            {
                ptName = partTimerData.concept.koreanName_;
            }
            else
            { 
                ptName = partTimerData.concept.englishName_;
            }
            var title = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_CrewLevel_Title");
            var levelUpIcon = TextureManager.loadAtlasOfSprite("AtlasIMG/parttimer_atlas|" + partTimerData.concept.icon_);
            var description = string.Format(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_CrewLevel_Description"), ptName, partTimerData.level);
            GenericSingleton<GameManager>.instance.ShowCommonPopup(title, description, levelUpIcon, true, true, () =>
            {
                setDetail(partTimerData);
                GenericSingleton<GameManager>.instance.HideCommonPopup();
            });
        }
        else
        {
            string title = "직원합성";
            string description = "직원합성이 완료 되었습니다";
            Sprite img = TextureManager.loadAtlasOfSprite("AtlasIMG/parttimer_atlas|" + partTimerData.concept.icon_);
            GenericSingleton<GameManager>.instance.ShowCommonPopup(title, description, img, false, false, () =>
            {
                setDetail(partTimerData);
                GenericSingleton<GameManager>.instance.HideCommonPopup();
            });
        }
        // Floor 0 means unplaced, as set by the PartTimerData constructor. A placed part-timer
        // upgrades its room at its current level.
        if(partTimerData.floor > 0)
        {
            RoomData roomData = GenericSingleton<GameManager>.instance.userData.GetRoomData(partTimerData.floor);
            roomData.Upgrade(roomData.level); //파트 타이머가 방에 위치해 있을 경우 합성하고 방 강제 업그릭이벤트 실행
        }

        // Rebuilds the rows so the list matches the inventory after the merge.
        loadReinforceInventory();
    }

    void loadReinforceInventory()
    {
        this.reinforceInventory.Clear();

        Dictionary<string, PartTimerData> allPartTimers = GenericSingleton<GameManager>.instance.userData.GetAllPartTimerDatas();

        if (allPartTimers != null)
        {
            foreach (PartTimerData ptd in allPartTimers.Values)
            {
                this.reinforceInventory.Add(ptd);
            }
        }

        // Sorted by level from highest to lowest, so the same-concept candidates appear in that
        // order.
        this.reinforceInventory = this.reinforceInventory.OrderByDescending(o => o.level).ToList();

        int displayedPTCount = 0;

        // Slot i shows inventory entry i only when that entry shares the concept and has a
        // different key. Entries that don't match leave their row hidden and don't shift later
        // entries up. Only the first partTimerMaximumSlotCount entries are checked.
        for (int i = 0; i < GenericSingleton<GameManager>.instance.userData.partTimerMaximumSlotCount; i++)
        {
            PartTimerData ptd = null;
            if(i < reinforceInventory.Count && partTimerData.key != reinforceInventory[i].key && partTimerData.concept.number_ == reinforceInventory[i].concept.number_)
            {
                ptd = reinforceInventory[i];
                displayedPTCount++;
            }

            // Rows are filled with null too, which hides any left over from an earlier refresh.
            reinforceListItemDatas[i].partTimerDetail = this;
            reinforceListItemDatas[i].SetData(ptd);
            reinforceListItemDatas[i].UpdateData();
        }
        // The placeholder text appears only when no row got a part-timer.
        if (displayedPTCount <= 0)
        {
            Text noPartTimerText = reinforceTab.transform.Find("Text").GetComponent<Text>();
            noPartTimerText.gameObject.SetActive(true);
            noPartTimerText.text = GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean ? "합성 할 직원이 없습니다" : "There is no Combinable PartTimer";
        }
        else
        {
            reinforceTab.transform.Find("Text").GetComponent<Text>().gameObject.SetActive(false);
        }
    }

    Color stateTextColor(int state)
    {
        if (state > 191)
        {
            return new Color(1f, 0x3e / (float)0xff, 0x3e / (float)0xff);
        }
        else if (state > 127 && state < 192)
        {
            return new Color(0xff / (float)0xff, 0x8a / (float)0xff, 0x00 / (float)0xff);
        }
        else if (state > 63 && state < 128)
        {
            return new Color(0xf6 / (float)0xff, 0xd2 / (float)0xff, 0x57 / (float)0xff);
        }
        else if (state < 64)
        {
            return new Color(0x8c / (float)0xff, 0xc9 / (float)0xff, 0x31 / (float)0xff);
        }
        else
        {
            return new Color(0x8c / (float)0xff, 0xc9 / (float)0xff, 0x31 / (float)0xff);
        }
    }
}
