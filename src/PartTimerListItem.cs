/*
 * A row in the part-timer roster list that displays one PartTimerData and drives list selection.
 * Awake finds its labels and embedded PartTimerSlot by child path and hooks up the row's own
 * button and the trash button. SetData binds the data to the row and its slot, and UpdateData then
 * fills the labels. OnSelect reads and writes the selection state held on GameManager's
 * PartTimerSetting (selectedSlotIndex, selectedListIndex, selectedPartTimer). It recolors sibling
 * rows found by their indexed names.
 */
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;

public class PartTimerListItem : MonoBehaviour
{
    private Text partTimerName;
    private Text levelText;
    private Text agility;
    private Text charm;
    private Text luck;
    private Text skill;

    private Text expNow;
    private Text expMax;

    /// <summary>
    /// Assigned by SetData; while it is null, UpdateData keeps the row hidden.
    /// </summary>
    public PartTimerData partTimerData;

    private PartTimerSlot partTimerSlot;

    /// <summary>
    /// Serialized, so the Inspector value replaces these defaults; the off color is applied to
    /// every sibling row in OnSelect.
    /// </summary>
    [SerializeField]
    private Color selectedOffColor = new Color32(156, 128, 110, 255);

    [SerializeField]
    private Color selectedOnColor = new Color32(195, 147, 116, 255);

    private bool isChecked; // 파트타이머 수령 체크 유무 확인

    /// <summary>
    /// Every Find path must exist under this row, or the chained GetComponent throws a
    /// NullReferenceException because Transform.Find returns null.
    /// </summary>
    private void Awake()
    {
        partTimerName =
            transform.Find("PTName_Text").GetComponent<Text>();

        levelText =
            transform.Find("Text_PTLevel").GetComponent<Text>();

        agility =
            transform.Find("PTAttribute_Text_1/Variable_Text").GetComponent<Text>();

        charm =
            transform.Find("PTAttribute_Text_2/Variable_Text").GetComponent<Text>();

        luck =
            transform.Find("PTAttribute_Text_3/Variable_Text").GetComponent<Text>();

        skill =
            transform.Find("PTAttribute_Text_4/Variable_Text").GetComponent<Text>();

        partTimerSlot =
            transform.Find("EmptySlot").GetComponent<PartTimerSlot>();

        expNow =
            transform.Find("EXP_Panel/Text_EXPNow").GetComponent<Text>();

        expMax =
            transform.Find("EXP_Panel/Text_EXPGoal").GetComponent<Text>();

        Button trash =
            transform.Find("TrashButton").GetComponent<Button>();

        trash.onClick.AddListener(() => OnDetail());

        Button button =
            GetComponent<Button>();

        button.onClick.AddListener(() => OnSelect());
    }

    public void OnSelect()
    {
        // 선택 소리 재생
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        PartTimerSetting partTimerSetting =
            GenericSingleton<GameManager>.instance.partTimerSetting;

        // When a slot is already chosen, clicking a row assigns this part-timer to that slot
        // through OnSelectedListItem. In that case every row is reset to the off color and none is
        // highlighted.
        if (partTimerSetting.selectedSlotIndex > -1)
        {
            // Sibling rows must be named "PartTimerUI_ListSlot (j)" for every j below the roster
            // count, or Find returns null and the chain throws.
            for (int j = 0;
                j < GenericSingleton<GameManager>.instance.userData.GetAllPartTimerCount();
                j++)
            {
                string ListSlot = "PartTimerUI_ListSlot (" + j + ")";

                transform.parent
                         .Find(ListSlot)
                         .GetComponent<Image>().color = selectedOffColor;
            }

            partTimerSetting.OnSelectedListItem(partTimerData);
        }
        else
        {
            for (int j = 0;
                j < GenericSingleton<GameManager>.instance.userData.GetAllPartTimerCount();
                j++)
            {
                string currListSlot = "PartTimerUI_ListSlot (" + j + ")"; // 현재 확인하는 슬롯 이름

                // Each row is reset first, so at most this row ends up with the on color. Clicking
                // row 6 while 6 is selected clears the selection at j == 6 and skips the else-if,
                // so a second click toggles the row off. Clicking row 6 while 4 is selected clears
                // at j == 4, then selects at j == 6.
                transform.parent
                         .Find(currListSlot)
                         .GetComponent<Image>().color = selectedOffColor;

                // 마지막에 선택한 리스트가 현재 선택한 리스트와 같을 때 ex) 6번 == 6번
                if (partTimerSetting.selectedListIndex == j)
                {
                    // 선택 후 종료하는 상황이니 원점으로 돌려줌
                    partTimerSetting.selectedListIndex = -1;
                    partTimerSetting.selectedPartTimer = null;
                }

                // 들어온 게임오브젝트의 이름과 슬롯이랑 같을 때 선택 색상으로 바꿈 ex) paritTimer(4) == j
                else if (gameObject.name == currListSlot)
                {
                    // 슬롯을 선택하고 파라미터 값 넣어줌 
                    partTimerSetting.selectedListIndex = j;
                    // selectedListIndex changes to j here. Later iterations compare against the
                    // new index, so the old selection above j is not cleared twice.
                    partTimerSetting.selectedPartTimer = partTimerData;

                    // 선택 컬러 넣어줌 
                    GetComponent<Image>().color = selectedOnColor;
                }
            }
        }

        // This refreshes only this row; the other rows keep their labels and only get their colors
        // reset.
        UpdateData();
    }

    public void OnTrash()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        PartTimerSetting partTimerSetting =
            GenericSingleton<GameManager>.instance.partTimerSetting;

        partTimerSetting.OpenFiredPanel(partTimerData);
    }

    public void OnDetail()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        PartTimerSetting partTimerSetting =
            GenericSingleton<GameManager>.instance.partTimerSetting;

        partTimerSetting.OpenDetailPanel(partTimerData);
    }

    public void SetData(PartTimerData data)
    {
        partTimerData = data;

        // SetData changes no labels, so UpdateData has to run afterwards for the row to show the
        // new data.
        partTimerSlot.isAllocationVisible = true;
        partTimerSlot.SetPartTimerData(partTimerData);
        partTimerSlot.SetLock(false);
    }

    public void UpdateData()
    {
        // A null binding hides the row, so unused rows can stay in the list inactive.
        if (partTimerData == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);

            if (isChecked)
            {
                partTimerSlot.SetCheck(true);
            }
            else
            {
                partTimerSlot.SetCheck(false);
            }

            partTimerSlot.UpdateDisplay();

            // Only Korean uses the Korean name; every other language falls back to the English
            // name.
            if (GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean)
            {
                partTimerName.text = partTimerData.concept.koreanName_;
            }
            else
            {
                partTimerName.text = partTimerData.concept.englishName_;
            }

            levelText.text = "" + partTimerData.level;
            agility.text = "" + partTimerData.agility;
            charm.text = "" + partTimerData.charm;
            luck.text = "" + partTimerData.luck;
            skill.text = "" + partTimerData.skill;

            // Experience is wrapped in BigInteger and formatted with GameSetting's symbol table,
            // radix, displayed symbol count and fractional digits. The current and maximum values
            // use the same settings, so both sides of "now / max" match.
            expNow.text = new BigInteger(partTimerData.experience).ToString(

                     GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                     GenericSingleton<GameSetting>.instance.radixCount,
                     GenericSingleton<GameSetting>.instance.displaySymbolCount,
                     GenericSingleton<GameSetting>.instance.fractionalPartCount
                 );

            expMax.text = " / " + new BigInteger(partTimerData.levelConcept.maximumExperience_).ToString(

                     GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                     GenericSingleton<GameSetting>.instance.radixCount,
                     GenericSingleton<GameSetting>.instance.displaySymbolCount,
                     GenericSingleton<GameSetting>.instance.fractionalPartCount
                 );

            agility.color = stateTextColor(partTimerData.agility);
            charm.color = stateTextColor(partTimerData.charm);
            luck.color = stateTextColor(partTimerData.luck);
            skill.color = stateTextColor(partTimerData.skill);
        }
    }

    /// <summary>
    /// Maps a stat to a color in bands of 64: 0–63 green, 64–127 yellow, 128–191 orange and 192 or
    /// more red. For example, 130 falls in 128–191 and is shown orange. Negative values land in the
    /// green band.
    /// </summary>
    private Color stateTextColor(int state)
    {
        if (state > 191)
        {
            return new Color(255f / 255f, 62f / 255f, 62f / 255f); // 빨강
        }
        else if (state > 127 && state < 192)
        {
            return new Color(255f / 255f, 138f / 255f, 0f / 255f); // 주황
        }
        else if (state > 63 && state < 128)
        {
            return new Color(246f / 255f, 210f / 255f, 87f / 255f); // 노랑
        }
        else if (state < 64)
        {
            return new Color(140f / 255f, 201f / 255f, 49f / 255f); // 초록
        }

        return new Color(140f / 255f, 201f / 255f, 49f / 255f); // 초록
    }
}
