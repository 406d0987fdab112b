/*
 * Shows one candidate part-timer as a row in the reinforce (merge) list and starts a merge when
 * its button is pressed. PartTimerDetail fills each row in three steps: it sets partTimerDetail,
 * then calls SetData, then UpdateData. A null part-timer hides the row, and any other value shows
 * its name, level, the four stats and experience. The button opens a confirmation popup. Its OK
 * callback passes this row's part-timer to partTimerDetail.Reinforce, which merges it into the
 * part-timer shown in the detail panel.
 */
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;

public class PTReinForceListItem: MonoBehaviour
{
    Text partTimerName;
    Text levelText;
    Text agility;
    Text charm;
    Text luck;
    Text skill;

    public PartTimerData partTimerData;
    PartTimerSlot partTimerSlot;

    [SerializeField]
    Color selectedOffColor = new Color32(0x9c, 0x80, 0x6e, 0xff);
    [SerializeField]
    Color selectedOnColor = new Color32(0xc3, 0x93, 0x74, 0xff);
    bool isChecked = false;

    Text expNow;
    Text expMax;

    public PartTimerDetail partTimerDetail;

    /// <summary>
    /// Looks up every label and the slot by child path, so these paths must match the row prefab's
    /// hierarchy or GetComponent throws here.
    /// </summary>
    void Awake()
    {
        partTimerName = this.transform.Find("PTName_Text").GetComponent<Text>();
        levelText = this.transform.Find("Text/Text_PTLevel").GetComponent<Text>();
        agility = this.transform.Find("PTAttribute_Text_1/Variable_Text").GetComponent<Text>();
        charm = this.transform.Find("PTAttribute_Text_2/Variable_Text").GetComponent<Text>();
        luck = this.transform.Find("PTAttribute_Text_3/Variable_Text").GetComponent<Text>();
        skill = this.transform.Find("PTAttribute_Text_4/Variable_Text").GetComponent<Text>();
        partTimerSlot = this.transform.Find("EmptySlot").GetComponent<PartTimerSlot>();
        expNow = this.transform.Find("EXP_Panel/Text_EXPNow").GetComponent<Text>();          //경험치 변경
        expMax = this.transform.Find("EXP_Panel/Text_EXPGoal").GetComponent<Text>();         //경험치 변경

        // The child named TrashButton is wired to start the merge, not to delete anything.
        this.transform.Find("TrashButton").GetComponent<Button>().onClick.AddListener(OnReinforce);
    }

    /// <summary>
    /// Plays the click sound and asks for confirmation with the part-timer's atlas icon. The merge
    /// runs only from the popup's OK callback, and nothing is passed for cancel.
    /// </summary>
    public void OnReinforce()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        string title = "직원 합성";
        string description = "직원을 합성 하시겠습니까? <color=#ff0000ff>(복구불가)</color>";
        // The icon path is an atlas name and a sprite name, joined by '|'.
        Sprite icon = TextureManager.loadAtlasOfSprite("AtlasIMG/parttimer_atlas|" + partTimerData.concept.icon_);
        GenericSingleton<GameManager>.instance.ShowCommonPopup(title, description, icon, false, false,
            () =>
            {
                //직원합성 실행
                this.partTimerDetail.Reinforce(this.partTimerData);

                GenericSingleton<GameManager>.instance.HideCommonPopup();
            },
            null
        );
    }

    /// <summary>
    /// Stores the part-timer, which may be null for an unused row, and passes it to the slot with
    /// the lock cleared. It draws nothing, so callers follow it with UpdateData.
    /// </summary>
    public void SetData(PartTimerData data)
    {
        this.partTimerData = data;

        partTimerSlot.isAllocationVisible = true;
        partTimerSlot.SetPartTimerData(partTimerData);
        partTimerSlot.SetLock(false);
    }

    /// <summary>
    /// Hiding the whole GameObject is how empty rows disappear from the list.
    /// </summary>
    public void UpdateData()
    {
        if (this.partTimerData == null)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);

            if (this.isChecked == true)
            {
                this.partTimerSlot.SetCheck(true);
            }
            else
            {
                this.partTimerSlot.SetCheck(false);
            }
            partTimerSlot.UpdateDisplay();

            // The name shown follows the current language: Korean gets the Korean name and every
            // other language gets the English one.
            if (GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean)
            {
                this.partTimerName.text = this.partTimerData.concept.koreanName_;
            }
            else
            {
                this.partTimerName.text = this.partTimerData.concept.englishName_;
            }
            this.levelText.text = this.partTimerData.level.ToString();
            this.agility.text = this.partTimerData.agility.ToString();
            this.charm.text = this.partTimerData.charm.ToString();
            this.luck.text = this.partTimerData.luck.ToString();
            this.skill.text = this.partTimerData.skill.ToString();

            // Both experience values go through BigInteger, so they use the game-wide number
            // abbreviation settings shared with the detail panel.
            this.expNow.text = new BigInteger(partTimerData.experience).ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
            this.expMax.text = " / " + new BigInteger(partTimerData.levelConcept.maximumExperience_).ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
            agility.color = stateTextColor(partTimerData.agility);
            charm.color = stateTextColor(partTimerData.charm);
            luck.color = stateTextColor(partTimerData.luck);
            skill.color = stateTextColor(partTimerData.skill);

        }
    }

    /// <summary>
    /// Maps a stat to one of four colour bands, each 64 wide. Above 191 gives the first colour,
    /// 128–191 the second, 64–127 the third, and anything below 64 the fourth. For example, 200
    /// falls in the first band and 70 in the third.
    /// </summary>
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
