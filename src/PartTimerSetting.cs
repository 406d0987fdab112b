using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 알바생 관리 화면 (매장 슬롯 배치, 보유 목록, 선택, 상세 정보, 해고 확인)
/// </summary>
public class PartTimerSetting : MonoBehaviour
{
    /// <summary>
    /// 현재 보고 있는 매장 (사무실에서 열면 null)
    /// </summary>
    [HideInInspector]
    public RoomData currentRoom;

    /// <summary>
    /// 선택한 매장 슬롯 번호 (-1 이면 없음)
    /// </summary>
    [HideInInspector]
    public int selectedSlotIndex = -1;

    /// <summary>
    /// 선택한 목록 번호 (-1 이면 없음)
    /// </summary>
    [HideInInspector]
    public int selectedListIndex = -1;

    /// <summary>
    /// 선택한 알바생
    /// </summary>
    [HideInInspector]
    public PartTimerData selectedPartTimer;

    [Header("Room Slots")]
    [SerializeField]
    private List<PartTimerSlot> slots = null;

    [Header("Inventory")]
    [SerializeField]
    private Transform listContent = null;
    [SerializeField]
    private PartTimerListItem listItemTemplate = null;
    [SerializeField]
    private Color listItemOffColor = new Color32(156, 128, 110, 255);

    [Header("Detail & Fire")]
    [SerializeField]
    private PartTimerDetail detailPanel = null;
    [SerializeField]
    private GameObject firedPanel = null;
    [SerializeField]
    private Text firedText = null;
    [SerializeField]
    private Button firedOkButton = null;
    [SerializeField]
    private Button firedCancelButton = null;

    private readonly List<PartTimerListItem> listItems = new List<PartTimerListItem>();
    private List<PartTimerData> inventory = new List<PartTimerData>();
    private PartTimerData firedPartTimer;
    private PartTimerData detailPartTimer;

    private void Awake()
    {
        // 알바생 화면은 하나뿐이므로 게임 매니저에 등록
        GenericSingleton<GameManager>.instance.partTimerSetting = this;

        for (int i = 0; i < slots.Count; i++)
        {
            int index = i;
            Button button = slots[i].GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(() => OnSlotClick(index));
            }
        }

        firedOkButton.onClick.AddListener(OnFiredOk);
        firedCancelButton.onClick.AddListener(CloseFiredPanel);
    }

    /// <summary>
    /// 화면에 보여줄 매장 설정 (선택, 상세, 해고 창 초기화)
    /// </summary>
    public void SetCurrentRoomData(RoomData roomData)
    {
        currentRoom = roomData;

        ClearSelection();
        CloseDetailPanel();
        CloseFiredPanel();
    }

    /// <summary>
    /// 현재 매장 정보로 슬롯 갱신
    /// </summary>
    public void LoadFromCurrentRoomData()
    {
        // 화면이 꺼져 있으면 다음에 열 때 갱신
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        UpdateSlots();
    }

    /// <summary>
    /// 매장 슬롯 표시 갱신 (잠금, 배치된 알바생, 선택 표시)
    /// </summary>
    public void UpdateSlots()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            PartTimerSlot slot = slots[i];
            if (currentRoom == null || i >= currentRoom.partTimerSlotCount)
            {
                slot.SetPartTimerData(null);
                slot.SetLock(true);
                continue;
            }

            PartTimerData data;
            currentRoom.partTimerDatas.TryGetValue(i, out data);
            slot.isAllocationVisible = false;
            slot.SetPartTimerData(data);
            slot.SetLock(false);
            slot.SetCheck(i == selectedSlotIndex);
        }
    }

    /// <summary>
    /// 보유 알바생 목록 갱신 (고용 순서, 모자란 항목은 템플릿으로 생성)
    /// </summary>
    public void LoadPartTimerInventory()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        Dictionary<string, PartTimerData> all = GenericSingleton<GameManager>.instance.userData.GetAllPartTimerDatas();
        inventory = all == null ? new List<PartTimerData>() : all.Values.OrderBy(data => data.key).ToList();

        // 선택한 알바생이 목록에서 위치가 바뀌었거나 사라지면 선택 해제
        if (selectedListIndex > -1 &&
            (selectedListIndex >= inventory.Count || inventory[selectedListIndex] != selectedPartTimer))
        {
            selectedListIndex = -1;
            selectedPartTimer = null;
        }

        while (listItems.Count < inventory.Count)
        {
            PartTimerListItem item = Instantiate(listItemTemplate, listContent);
            item.name = "PartTimerUI_ListSlot (" + listItems.Count + ")";
            listItems.Add(item);
        }

        for (int i = 0; i < listItems.Count; i++)
        {
            PartTimerListItem item = listItems[i];
            item.SetData(i < inventory.Count ? inventory[i] : null);
            if (i != selectedListIndex)
            {
                item.GetComponent<Image>().color = listItemOffColor;
            }
            item.UpdateData();
        }
    }

    /// <summary>
    /// 슬롯을 선택한 상태에서 목록의 알바생을 고르면 그 슬롯에 배치
    /// </summary>
    public void OnSelectedListItem(PartTimerData partTimerData)
    {
        int slot = selectedSlotIndex;
        ClearSelection();

        if (currentRoom != null && partTimerData != null)
        {
            currentRoom.AddPartTimer(slot, partTimerData);
        }

        UpdateSlots();
        LoadPartTimerInventory();
    }

    /// <summary>
    /// 매장 슬롯 클릭 : 목록에서 고른 알바생이 있으면 배치, 없으면 슬롯 선택/해제
    /// </summary>
    private void OnSlotClick(int index)
    {
        if (slots[index].IsLock())
        {
            return;
        }

        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        if (selectedPartTimer != null)
        {
            PartTimerData partTimerData = selectedPartTimer;
            ClearSelection();
            currentRoom.AddPartTimer(index, partTimerData);
            LoadPartTimerInventory();
        }
        else
        {
            selectedSlotIndex = (selectedSlotIndex == index) ? -1 : index;
        }

        UpdateSlots();
    }

    private void ClearSelection()
    {
        selectedSlotIndex = -1;
        selectedListIndex = -1;
        selectedPartTimer = null;
    }

    /// <summary>
    /// 알바생 상세 창 열기 (합성 목록은 상세 창이 켜질 때 갱신)
    /// </summary>
    public void OpenDetailPanel(PartTimerData partTimerData)
    {
        if (partTimerData == null)
        {
            return;
        }

        detailPartTimer = partTimerData;
        detailPanel.setDetail(partTimerData);

        if (detailPanel.gameObject.activeSelf)
        {
            detailPanel.gameObject.SetActive(false);
        }
        detailPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// 알바생 상세 창 닫기
    /// </summary>
    public void CloseDetailPanel()
    {
        detailPartTimer = null;
        detailPanel.gameObject.SetActive(false);

        if (GenericSingleton<GameManager>.instance.partTimerSetting == this)
        {
            LoadPartTimerInventory();
        }
    }

    /// <summary>
    /// 해고 확인 창 열기
    /// </summary>
    public void OpenFiredPanel(PartTimerData partTimerData)
    {
        if (partTimerData == null)
        {
            return;
        }

        firedPartTimer = partTimerData;

        if (firedText != null)
        {
            bool korean = GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean;
            firedText.text = (korean ? partTimerData.concept.koreanName_ : partTimerData.concept.englishName_) + " Lv." + partTimerData.level;
        }

        firedPanel.SetActive(true);
    }

    private void CloseFiredPanel()
    {
        firedPartTimer = null;
        firedPanel.SetActive(false);
    }

    /// <summary>
    /// 해고 확정 : 매장과 보유 목록에서 빼고 상세 창도 닫음
    /// </summary>
    private void OnFiredOk()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        PartTimerData partTimerData = firedPartTimer;
        CloseFiredPanel();
        ClearSelection();

        if (partTimerData == detailPartTimer)
        {
            CloseDetailPanel();
        }

        GenericSingleton<GameManager>.instance.RemovePartTimerFromInventory(partTimerData, true);
    }
}
