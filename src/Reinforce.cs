/*
 * Drives the reinforcement list screen, where two tab buttons switch between Basic and Advance
 * entries. Start builds per-tab caches of the last displayed level per category and of the scroll
 * position, wires both buttons, and draws the Basic tab first. updateItems is the single redraw
 * path: it maps list slots to categories by their order value, redraws only items whose level
 * changed, and swaps the saved scroll position when the tab changes. Update hides a background
 * image while dialogs play.
 */
using MassiveNumber;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Reinforce : MonoBehaviour
{
    //리스트 뷰 스크롤
    [SerializeField] private ScrollRect itemScroll = null;
    //리스트 뷰의 아이템 목록
    [SerializeField] private List<ReinforceItem> items = null;
    //베이직 버튼
    [SerializeField] private Button basicButton = null;
    //어드밴스 버튼
    [SerializeField] private Button advanceButton = null;
    //버튼 활성화 시 글씨 색
    [SerializeField] private Color buttonEnabledTextColor = new Color32(219, 216, 214, 255);
    //버튼 활성화 시 배경 색
    [SerializeField] private Color buttonEnabledBackColor = new Color32(219, 170, 126, 255);
    //버튼 비활성화 시 글씨 색
    [SerializeField] private Color buttonDisabledTextColor = new Color32(219, 216, 214, 255);
    //버튼 비활성화 시 배경 색
    [SerializeField] private Color buttonDisabledBackColor = new Color32(128, 126, 127, 255);

    /// <summary>
    /// Tab drawn by the previous updateItems call; comparing it with currentTabIndex is how a tab
    /// switch is detected.
    /// </summary>
    private ReinforceType beforeTabIndex { get; set; }
    private ReinforceType currentTabIndex { get; set; }
    private Dictionary<ReinforceType, float> displayedScrollPosition { get; set; }
    /// <summary>
    /// Level last passed to an item, per tab and category, used to skip redrawing items that have
    /// not changed.
    /// </summary>
    private Dictionary<ReinforceType, Dictionary<int, int>> displayedLevels { get; set; }

    private void Start()
    {
        displayedScrollPosition = new Dictionary<ReinforceType, float>();

        //게임 매니저에서 강화 데이터 받아와 딕셔너리 초기화
        var reinforceData = GameManager.instance.userData.reinforces;
        displayedLevels = new Dictionary<ReinforceType, Dictionary<int, int>>();
        foreach (var sortedByType in reinforceData.units)
        {
            displayedLevels.Add(sortedByType.Key, new Dictionary<int, int>());
            // A normalized vertical position of 1 is the top of a Unity ScrollRect, so each tab
            // first opens scrolled to the top.
            displayedScrollPosition.Add(sortedByType.Key, 1);
            foreach (var sortedByCategory in sortedByType.Value)
            {
                // Stored one below the saved level, so the cached value differs from the real one
                // until the item is drawn.
                displayedLevels[sortedByType.Key].Add(sortedByCategory.Key, reinforceData.GetLevel(sortedByType.Key, sortedByCategory.Key) - 1);
            }
        }

        //베이직 버튼 클릭
        basicButton.onClick.AddListener(() =>
        {
            EffectPlayer.instance.Play(GameSetting.instance.effectCommonClick);

            //버튼 색 갱신
            basicButton.GetComponent<Image>().color = buttonEnabledBackColor;
            basicButton.transform.Find("Text").GetComponent<Text>().color = buttonEnabledTextColor;
            advanceButton.GetComponent<Image>().color = buttonDisabledBackColor;
            advanceButton.transform.Find("Text").GetComponent<Text>().color = buttonDisabledTextColor;

            //탭 분류 수정
            currentTabIndex = ReinforceType.Basic;

            //리스트에 표시할 대상 필터
            updateItems();
        });

        //어드밴스 버튼 클릭
        advanceButton.onClick.AddListener(() =>
        {
            EffectPlayer.instance.Play(GameSetting.instance.effectCommonClick);

            //버튼 색 갱신
            basicButton.GetComponent<Image>().color = buttonDisabledBackColor;
            basicButton.transform.Find("Text").GetComponent<Text>().color = buttonDisabledTextColor;
            advanceButton.GetComponent<Image>().color = buttonEnabledBackColor;
            advanceButton.transform.Find("Text").GetComponent<Text>().color = buttonEnabledTextColor;

            //탭 분류 수정
            currentTabIndex = ReinforceType.Advance;

            //리스트에 표시할 대상 필터
            updateItems();
        });

        // Starting with different tabs makes the first updateItems act as a tab switch, so every
        // visible item is drawn and the Basic tab's starting scroll value of 1 is applied.
        beforeTabIndex = ReinforceType.Advance;
        currentTabIndex = ReinforceType.Basic;
        updateItems();
    }

    private void Update()
    {
        // Found by path every frame; the background is hidden while any dialog plays and shown
        // again once none do, and enabled is only written when it actually changes.
        Image backgroundImage = this.transform.Find("ListPannel/Image").GetComponent<Image>();

        if (DialogManager.instance.playingDialogs.Count > 0)
        {
            if (backgroundImage.enabled)
            {
                backgroundImage.enabled = false;
            }
        }
        else if (!backgroundImage.enabled)
        {
            backgroundImage.enabled = true;
        }
    }

    private void updateItems()
    {
        //기존 스크롤 위치 보존
        var scrollPosition = itemScroll.verticalNormalizedPosition;

        //현재 탭의 강화 데이터
        var reinforceData = GameManager.instance.userData.reinforces;
        var currentReinforceData = reinforceData.units[currentTabIndex];

        //표시할 대상 필터 후 분류는 order 기준으로 하나하나 돌려가며 분류
        foreach (var pair in items.Select((item, index) => new { item = item, index = index }))
        {
            // A slot index is matched against the order value of the first step in each category,
            // e.g. the third item (index 2) shows the category whose order is 2.
            var allUnit = currentReinforceData.Where(unit => unit.Value.First().Value.order_ == pair.index);

            // Slots with no matching category are hidden, so the item list can hold more slots
            // than there are categories.
            if (allUnit.Count() == 0)
            {
                if (pair.item.gameObject.activeSelf)
                    pair.item.gameObject.SetActive(false);
                continue;
            }
            else
            {
                if (!pair.item.gameObject.activeSelf)
                    pair.item.gameObject.SetActive(true);
            }

            // If several categories share one order value, only the first match is shown.
            int category = allUnit.Select(unit => unit.Key).First();

            // On the same tab an item is redrawn only when its saved level moved since it was last
            // shown; after a tab switch every visible item is redrawn.
            if (beforeTabIndex == currentTabIndex && displayedLevels[currentTabIndex][category] == reinforceData.GetLevel(currentTabIndex, category))
            {
                continue;
            }

            //저장된 카테고리 내용물 갱신
            displayedLevels[currentTabIndex][category] = reinforceData.GetLevel(currentTabIndex, category);

            //표시할 정보 세팅
            int level = displayedLevels[currentTabIndex][category];
            pair.item.setData(currentTabIndex, category, level);
        }

        //이전에 홀드하던 스크롤 복귀
        if (beforeTabIndex != currentTabIndex)
        {
            // Stores the position of the tab being left, then restores the one being entered.
            displayedScrollPosition[beforeTabIndex] = scrollPosition;
            itemScroll.verticalNormalizedPosition = displayedScrollPosition[currentTabIndex];
        }

        beforeTabIndex = currentTabIndex;
    }
}
