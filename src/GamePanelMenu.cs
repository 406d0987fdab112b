/*
 * Manages two vertically stacked chains of floor panels, a ground section and an underground
 * section, where each floor is a vertical ScrollRect and the player moves between adjacent floors
 * by pressing the up/down buttons or by dragging past a scroll end. Awake loads fame thresholds
 * from a CSV resource and maps each section's panels, scrolls and roofs by floor index, Start
 * wires the buttons and scroll listeners, and ResetAllFloors has to run before any click or scroll
 * handler because currentSection and previousSection start out null. A floor or section change is
 * never applied directly. Instead the code sets isUp or isDown on the curtain Animator and shows
 * lockPanel. GamePanelMenuCurtainAnimation then calls UpToSection or DownToSection when its state
 * is entered, and those methods change the floor, hide lockPanel and sync previousSection. The
 * per-section isTop and isBottom flags make drag edge detection take two steps, while button
 * scrolling detects an edge in one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MassiveNumber;

/// <summary>
/// 게임 내 방/식물 패널 상하 이동 및 관리 시스템
/// </summary>
public class GamePanelMenu : MonoBehaviour
{
    /// <summary>
    /// 지상/지하 섹션 담당 클래스
    /// </summary>
    [System.Serializable]
    public class Section
    {
        /// <summary>
        /// Panel name prefix
        /// </summary>
        public string prefixName;

        /// <summary>
        /// ScrollRect name
        /// </summary>
        public string scrollLayoutName;

        /// <summary>
        /// 층마다 스카이 유무
        /// </summary>
        public bool roofEnable;

        /// <summary>
        /// 천장 패널명
        /// </summary>
        public string roofName;

        /// <summary>
        /// 스크롤 가능한 층 갯수
        /// </summary>
        public int maxCount;

        /// <summary>
        /// 한 층 당 생성할 방/식물 수
        /// </summary>
        public int floorCountPerSection;

        /// <summary>
        /// 층 관리를 위한 층 인덱스별 패널 
        /// </summary>
        [HideInInspector]
        public Dictionary<int, GameObject> panels;

        /// <summary>
        /// 층 관리를 위한 층 인덱스별 스크롤
        /// </summary>
        [HideInInspector]
        public Dictionary<int, ScrollRect> scrolls;

        /// <summary>
        /// 층 관리를 위한 층 인덱스별 천장 패널
        /// </summary>
        [HideInInspector]
        public Dictionary<int, GameObject> roofs;

        /// <summary>
        /// 현재 층
        /// </summary>
        [HideInInspector]
        public int current;

        /// <summary>
        /// 이전 층
        /// </summary>
        [HideInInspector]
        public int previous;

        /// <summary>
        /// 이전 스크롤 pos
        /// </summary>
        [HideInInspector]
        public float prePos;

        /// <summary>
        /// 버튼클릭 중임을 나타냄
        /// </summary>
        [HideInInspector]
        public bool isButton;

        /// <summary>
        /// 스크롤 이동 상태 
        /// </summary>
        [HideInInspector]
        public bool isScrollMove;
     
        /// <summary>
        /// 스크롤 top에 도달 상태
        /// </summary>
        [HideInInspector]
        public bool isTop;

        /// <summary>
        /// 스크롤 bottom에 도달 상태
        /// </summary>
        [HideInInspector]
        public bool isBottom;

        /// <summary>
        /// 버튼 스프라이트
        /// </summary>
        public Sprite buttonIcon;

        /// <summary>
        /// 버튼 Lang 텍스트
        /// </summary>
        public string buttonLocalizationText;

        //Constructor
        public Section()
        {
            panels = new Dictionary<int, GameObject>();
            scrolls = new Dictionary<int, ScrollRect>();
            roofs = new Dictionary<int, GameObject>();
            current = 0;
            previous = 0;
            // prePos starts at mid-range, but onChangeValue always overwrites it with the live
            // scroll position before reading it.
            prePos = 0.5f;
            isButton = false;
            isScrollMove = false;
            isTop = false;
            isBottom = false;
        }
    }

    /// <summary>
    /// 지상 섹션
    /// </summary>
    [Header("Ground Set")]
    [SerializeField]
    private Section ground;

    /// <summary>
    /// 지하 섹션
    /// </summary>
    [Header("Underground Set")]
    [SerializeField]
    private Section underground;


    /// <summary>
    /// 이전 섹션
    /// </summary>
    private Section previousSection;

    /// <summary>
    /// 현재 섹션
    /// </summary>
    private Section currentSection;

    /// <summary>
    /// Animator found among the curtain's children. It must have "isUp" and "isDown" bool
    /// parameters, because those bools drive every floor and section transition.
    /// </summary>
    [Header("System Set")]

    [SerializeField]
    private Image groundAndUndergroundIcon;
    [SerializeField]
    private Text groundAndUndergroundText;

    [SerializeField]
    private GameObject curtain;

    /// <summary>
    /// Shown from the moment a transition is requested until UpToSection or DownToSection hides it
    /// again.
    /// </summary>
    [SerializeField]
    private GameObject lockPanel;

    /// <summary>
    /// Optional. When it is null, the drag threshold setup in Start is skipped.
    /// </summary>
    [SerializeField]
    private EventSystem eventSystem;

    /// <summary>
    /// Centimetres per inch, used to turn dragThresholdCM into a pixel threshold.
    /// </summary>
    const float inchToCm = 2.54f;
    [SerializeField]
    private float dragThresholdCM = 0.5f;

    /// <summary>
    /// 전체 명성 포인트 달성시 보상 개방
    /// </summary>
    private Dictionary<int, BigInteger> reward = new Dictionary<int, BigInteger>();

    /// <summary>
    /// Unity Event Call : 스크립트 플러그인 시스템이 게임 오브젝트를 초기화 할 때 호출
    /// </summary>
    private void Awake()
    {
        // Code page 949 is the Korean Windows encoding of the CSV. An empty "No" cell becomes key
        // 0. A duplicate No makes Dictionary.Add throw, and a threshold cell that is not numeric
        // makes BigInteger.Parse throw.
        fgCSVReader.LoadFromResourceFile("Data/PopularityConcept", Encoding.GetEncoding(949), item => {
            int no = int.Parse(!string.IsNullOrEmpty(item["No"]) ? item["No"] : "0");
            BigInteger needTotalKnowhow = BigInteger.Parse(item["필요 누적 명성"]);
            reward.Add(no, needTotalKnowhow);
        });

        //Ground 몇 개의 panel과 scroll가 있는지 카운트
        for (int i = 0; i < ground.maxCount; i++)
        {
            // Ground keys run bottom-up: key i maps to name suffix i+1, so with maxCount 3 keys 0,
            // 1 and 2 are prefix1, prefix2 and prefix3. A missing child makes Find return null,
            // and .gameObject then throws.
            string panelName = ground.prefixName + (i + 1);
            ground.panels.Add(i, transform.Find(panelName).gameObject);
            ground.scrolls.Add(i, transform.Find(panelName + "/" + ground.scrollLayoutName).GetComponent<ScrollRect>());
            // Roofs are only mapped when roofEnable is set, which is why every later roofs[...]
            // lookup is guarded by a roofEnable check placed first in a short-circuit &&.
            if (ground.roofEnable)
                ground.roofs.Add(i, transform.Find(panelName + "/" + ground.scrollLayoutName + "/Panel/" + ground.roofName).gameObject);

        }

        ground.previous = 0;

        //Underground 몇 개의 panel과 scroll가 있는지 카운트
        for (int i = 0; i < underground.maxCount; i++)
        {
            // Underground keys are reversed: key i maps to suffix maxCount - i, so with maxCount 3
            // key 0 is prefix3 and key 2 is prefix1. The highest key, where ResetAllFloors starts,
            // is suffix 1, and lower keys have larger suffixes.
            string underPanelName = underground.prefixName + (underground.maxCount - i);
            underground.panels.Add(i, transform.Find(underPanelName).gameObject);
            underground.scrolls.Add(i, transform.Find(underPanelName + "/" + underground.scrollLayoutName).GetComponent<ScrollRect>());
            if(underground.roofEnable)
                underground.roofs.Add(i, transform.Find(underPanelName + "/" + underground.scrollLayoutName +"/Panel/"+ underground.roofName).gameObject);
        }

        underground.previous = underground.maxCount - 1;

    }

    /// <summary>
    /// 게임 오브젝트의 초기화 직후 Update()함수가 호출 되기 직전에 호출됨
    /// </summary>
    void Start()
    {
        //이벤트 리스너 등록
        transform.Find("ScrollButtLayout/UpScrollButt").GetComponent<Button>().onClick.AddListener(OnClickUp);
        transform.Find("ScrollButtLayout/DownScrollButt").GetComponent<Button>().onClick.AddListener(OnClickDown);

        transform.Find("ScrollButtLayout/DownFloorOnButt").GetComponent<Button>().onClick.AddListener(OnClickGroundAndUnderground);

        foreach (var scroll in ground.scrolls.Values)
        {
            // Every ScrollRect in both sections shares this one handler. The handler ignores which
            // scroll fired and always reads currentSection's current scroll.
            scroll.onValueChanged.AddListener(onChangeValue);
        }

        foreach (var scroll in underground.scrolls.Values)
        {
            scroll.onValueChanged.AddListener(onChangeValue);
        }


        //터치, 드래그 민감도 조절
        if (eventSystem != null)
        {
            // Converts centimetres to pixels: 0.5 cm on a 320 dpi screen gives 0.5 * 320 / 2.54 ≈
            // 62.99, which the cast truncates to 62. Unity reports Screen.dpi as 0 when the device
            // does not know it, which gives a threshold of 0.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }

    /// <summary>
    /// 해당 패널이 지상/지하 섹션에 속하는지 반환
    /// </summary>
    public bool HasPanel(GameObject panel)
    {
        // Linear scan of both sections' panel values.
        return ground.panels.ContainsValue(panel) || underground.panels.ContainsValue(panel);
    }

    /// <summary>
    /// 모든 층 초기화
    /// </summary>
    public void ResetAllFloors()
    {
        for (int i = 0; i < ground.maxCount; i++)
        {
            // Each ground floor starts scrolled to its bottom, and current 0 is the lowest ground
            // floor.
            ground.scrolls[i].verticalNormalizedPosition = 0;
        }
        ground.current = 0;

        for (int i = 0; i < underground.maxCount; i++)
        {
            // Each underground floor starts scrolled to its top, and current maxCount - 1 is the
            // topmost underground floor.
            underground.scrolls[i].verticalNormalizedPosition = 1;
        }
        underground.current = underground.maxCount - 1;

        // Setting both sections to ground makes UpdateFloorVisible hide every ground panel and
        // then show only floor 0.
        previousSection = ground;
        currentSection = ground;

        UpdateActiveOfFloors();
        // UpdateFloorVisible also lifts the 0 position set above to 0.001, so the start floor is
        // not sitting exactly at the bottom edge.
        UpdateFloorVisible();
    }

    /// <summary>
    /// 명성에 따라 천장 활성 변경
    /// </summary>
    public void UpdateActiveOfFloors()
    {
        // Counts the thresholds at keys 5, 10, 15, … (below the largest key) that the user's
        // totalKnowhow has reached. For example, with keys up to 20, if reward[5] and reward[10]
        // are met but reward[15] is not, index goes 1→2→3 and stops at 3. If all are met, index
        // stops at 4.
        int index = 1;

        // An empty reward table makes Max throw, and a missing multiple of 5 makes the lookup
        // below throw.
        int maxKey = reward.Keys.Max(key => key);

        while ((index * 5) < maxKey)
        {
            if (reward[index * 5] <= GenericSingleton<GameManager>.instance.userData.totalKnowhow)
            {
                ++index;
            }
            else
            {
                break;
            }
        }

        foreach (var roof in ground.roofs)
        {

            // At most one ground roof is visible: the one at floor index - 1 (floor 2 in the
            // example above). Moving up is blocked from a floor whose roof is active.
            roof.Value.SetActive(ground.roofEnable && roof.Key == index - 1);
        }

        foreach (var roof in underground.roofs)
        {
            // Underground roofs are all on or all off, depending only on roofEnable.
            roof.Value.SetActive(underground.roofEnable);
        }
    }

    /// <summary>
    /// Button-driven climb: raises the position by 0.1 each frame. While isButton stays true,
    /// onChangeValue ignores the changes this causes.
    /// </summary>
    private IEnumerator ScrollUp()
    {
        while (true)
        {
            if (this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition >= 0.999f)
            {
                // 0.9981 is at least 0.998, so the next button press counts as top in IsScrollTop.
                // It is also below 0.999, so it does not set off onChangeValue's drag transition.
                this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition = 0.9981f;
                // Only the coroutine's end clears isButton on this path, which re-enables drag
                // handling.
                this.currentSection.isButton = false;
                break;
            }
            this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition += 0.1f;
            yield return null;
        }

    }

    /// <summary>
    /// Mirror of ScrollUp. It stops at 0.0011, which is within IsScrollBottom's 0.002 button limit
    /// but above onChangeValue's 0.001 drag limit.
    /// </summary>
    private IEnumerator ScrollDown()
    {
        while (true)
        {
            if (this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition <= 0.002f)
            {
                this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition = 0.0011f;
                this.currentSection.isButton = false;
                break;
            }
            this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition -= 0.1f;
            yield return null;
        }

    }

    /// <summary>
    /// 방/식물 패널 상승 버튼 클릭 시 호출
    /// </summary>
    private void OnClickUp()
    {
        // Needs ResetAllFloors to have set currentSection, otherwise this throws on null.
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        currentSection.isButton = true;

        int userMaxFloor = 0;
        if (currentSection == ground)
        {
            // Ground gating uses the highest floor with bought rooms, and underground gating uses
            // the highest floor with bought plants.
            userMaxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought();
        }
        else if (currentSection == underground)
        {
            userMaxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfPlantsBought();
        }
        
        if (IsScrollTop())
        { 
            // A higher floor must exist. UpToSection adds 1 to current without any bounds check of
            // its own.
            if (currentSection.maxCount - 1 > currentSection.current)
            {
                if(currentSection == ground)
                {
                    // The floor above must be paid for. With floorCountPerSection 5 and current 1,
                    // userMaxFloor must be at least (1+1)*5 = 10.
                    if((currentSection.current + 1) * currentSection.floorCountPerSection <= userMaxFloor)
                    {
                        // An active roof on this floor blocks the climb even when the floors above
                        // are bought.
                        if (!(currentSection.roofEnable && currentSection.roofs[currentSection.current].activeSelf))
                        {
                            Animator animator = curtain.GetComponentInChildren<Animator>();
                            animator.SetBool("isUp", true);
                            lockPanel.SetActive(true);
                        }
                    }
                }
                else if(currentSection == underground)
                {
                    // Climbing back up in the underground needs no purchase check.
                    Animator animator = curtain.GetComponentInChildren<Animator>();
                    animator.SetBool("isUp", true);
                    lockPanel.SetActive(true);
                }
            }
            // Cleared here because no coroutine runs on this branch to clear it.
            currentSection.isButton = false;


        }
        else
        {
            // Started by string name. Each press that is not at the top starts another ScrollUp
            // instance.
            StartCoroutine("ScrollUp");
        }

        UpdateFloorVisible();
    }

    /// <summary>
    /// 방/식물 패널 하강 버튼 클릭 시 호출
    /// </summary>
    private void OnClickDown()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        currentSection.isButton = true;

        int userMaxFloor = 0;
        if (currentSection == ground)
        {
            userMaxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought();
        }
        else if (currentSection == underground)
        {
            userMaxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfPlantsBought();
        }

        if (IsScrollBottom())
        {
            // Floor 0 is the bottom of either section, so there is nowhere further down.
            if (currentSection.current > 0)
            {
                if(currentSection == ground)
                {
                    // Going down on the ground never needs a purchase check.
                    Animator animator = curtain.GetComponentInChildren<Animator>();
                    animator.SetBool("isDown", true);
                    lockPanel.SetActive(true);
                }
                else if(currentSection == underground && (currentSection.maxCount - currentSection.current) * currentSection.floorCountPerSection <= userMaxFloor)
                {
                    if (!(currentSection.roofEnable && currentSection.roofs[currentSection.current].activeSelf))
                    {
                        Animator animator = curtain.GetComponentInChildren<Animator>();
                        animator.SetBool("isDown", true);
                        lockPanel.SetActive(true);
                    }
                }
            }
            // Cleared because the curtain path starts no coroutine.
            currentSection.isButton = false;

        }
        else
        {
            StartCoroutine("ScrollDown");
        }

        UpdateFloorVisible();
    }

    /// <summary>
    /// 지상, 지하 버튼클릭 시 호출
    /// </summary>
    private void OnClickGroundAndUnderground()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        // If currentSection is still null, oppSection stays null, no animation starts, and
        // currentSection remains null.
        Section oppSection = null;
        if (currentSection == ground)
        {
            oppSection = underground;
        }
        else if (currentSection == underground)
        {
            oppSection = ground;
        }
        
        // Returning to ground plays the ground music and uses the isUp curtain, and entering
        // underground uses isDown.
        if (oppSection == ground)
        {
            GenericSingleton<BGMPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.bgmRoomFloor, true);

            Animator animator = curtain.GetComponentInChildren<Animator>();
            animator.SetBool("isUp", true);
            lockPanel.SetActive(true);
        }
        else if (oppSection == underground)
        {
            GenericSingleton<BGMPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.bgmPlantFloor, true);

            Animator animator = curtain.GetComponentInChildren<Animator>();
            animator.SetBool("isDown", true);
            lockPanel.SetActive(true);
        }

        // previousSection is left as the old section on purpose. The animation callback then sees
        // the two differ, skips the floor step, and its UpdateFloorVisible hides the old section's
        // panels.
        currentSection = oppSection;
    }

    private bool IsScrollBottom()
    {

        var scroll = currentSection.scrolls[currentSection.current];

        // In button mode one check decides: any position at or below 0.002 counts as bottom at
        // once.
        if (currentSection.isButton)
        {
            if (scroll.verticalNormalizedPosition <= 0.002f)
            {
                currentSection.isBottom = false;
                return true;
            }
        }
        else
        {
            // In drag mode it takes two steps. The first call at or below 0.001 only arms isBottom
            // and returns false, and the next call returns true and disarms it, so the user has to
            // keep pushing past the end.
            if (currentSection.isBottom)
            {
                currentSection.isBottom = false;
                return true;
            }
                
            if (scroll.verticalNormalizedPosition <= 0.001f)
            {
                currentSection.isBottom = true;

            }
        }

        return false;
    }

    private bool IsScrollTop()
    {

        var scroll = currentSection.scrolls[currentSection.current];

        // Mirror of IsScrollBottom. Button mode accepts 0.998 or more, while drag mode arms only
        // at exactly 1 or more.
        if (currentSection.isButton)
        {
            if (scroll.verticalNormalizedPosition >= 0.998f)
            {
                currentSection.isTop = false;
                return true;
            }

        }
        else
        {
            if (currentSection.isTop)
            {
                currentSection.isTop = false;
                return true;
            }
                
            // onChangeValue calls in at 0.999, but arming waits for the full top, so a drag
            // resting between 0.999 and 1 never transitions.
            if (scroll.verticalNormalizedPosition >= 1f)
            {
                currentSection.isTop = true;

            }
        }

        return false;
    }


    /// <summary>
    /// 섹션, 층 변경 시 보여지는 패널 및 버튼 표시 변경
    /// </summary>
    private void UpdateFloorVisible()
    {
        // Pulls exact 0 or 1 back inside the range by 0.001, so a floor never rests exactly on an
        // edge.
        if(currentSection.scrolls[currentSection.current].verticalNormalizedPosition <= 0.0f)
        {
            currentSection.scrolls[currentSection.current].verticalNormalizedPosition = 0.001f;
        }

        if (currentSection.scrolls[currentSection.current].verticalNormalizedPosition >= 1.0f)
        {
            currentSection.scrolls[currentSection.current].verticalNormalizedPosition = 0.999f;
        }

        // While isScrollMove is set, panel visibility is left as it is.
        if (!currentSection.isScrollMove)
        {
            // Hiding previousSection first and then showing only currentSection's current floor
            // leaves exactly one panel active. When the two sections are the same, the second loop
            // re-enables the right one.
            foreach (var panel in previousSection.panels)
            {
                panel.Value.SetActive(false);
            }
            foreach (var panel in currentSection.panels)
            {
                panel.Value.SetActive(panel.Key == currentSection.current);
            }
        }

        if (groundAndUndergroundIcon != null)
        {
            // Optional UI: the icon and the localized label follow currentSection and are skipped
            // when not assigned.
            groundAndUndergroundIcon.sprite = currentSection.buttonIcon;
        }

        if (groundAndUndergroundText != null)
        {
            string localizedText = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(currentSection.buttonLocalizationText);
            groundAndUndergroundText.text = localizedText;
        }
        
    }

    /// <summary>
    /// 스크롤 변경 이벤트 시 처리 
    /// </summary>
    private void onChangeValue(Vector2 pos)
    {
        //현재 Scroll 패널 체크
        if (!currentSection.isButton && !currentSection.isScrollMove)
        {
            currentSection.prePos = currentSection.scrolls[currentSection.current].verticalNormalizedPosition;
            if (currentSection.prePos <= 0.0010f)
            {

                // A downward transition needs a floor below. The upward one needs current below
                // maxCount - 1.
                if (currentSection.current > 0)
                {
                    OnScrollDown();
                }

            }
            else if (currentSection.prePos >= 0.999f && currentSection.current < currentSection.maxCount - 1)
            {
                OnScrollUp();
            }
        }
    }

    /// <summary>
    /// 상승 드래그 코루틴
    /// </summary>
    private IEnumerator ScrollUpDrag()
    {
        while (true)
        {
            // Clears any bottom arm left from earlier, so leaving the bottom cannot later fire a
            // stale downward transition.
            this.currentSection.isBottom = false;

            //Top까지 도달
            if (this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition >= 0.999f)
            {
                break;
            }
  
            this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition += 0.1f;
            yield return null;
        }
    }

    /// <summary>
    /// 하강 드래그 코루틴
    /// </summary>
    private IEnumerator ScrollDownDrag()
    {
        while (true)
        {
            // Clears any top arm while moving down, for the same reason as in ScrollUpDrag.
            this.currentSection.isTop = false;

            //가장 마지막까지 도달
            if (this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition <= 0.001f)
            {
                break;
            }

            this.currentSection.scrolls[this.currentSection.current].verticalNormalizedPosition -= 0.1f;
            yield return null;
        }
    }


    /// <summary>
    /// UI클릭하지 않고 직접 상승 드래그시 처리
    /// </summary>
    private void OnScrollUp()
    {
        // Forces drag mode so that IsScrollTop uses its two-step check.
        currentSection.isButton = false;

        int userMaxFloor = 0;
        if (currentSection == ground)
        {
            userMaxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought();
        }
        else if (currentSection == underground)
        {
            userMaxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfPlantsBought();
        }

        //최상단을 넘었는지 체크
        if (IsScrollTop())
        {
            // Same gating as OnClickUp: a higher floor, bought rooms for ground, and no active
            // roof. Underground only needs a higher floor.
            if (currentSection.maxCount - 1 > currentSection.current)
            {
                if (currentSection == ground)
                {
                    if ((currentSection.current + 1) * currentSection.floorCountPerSection <= userMaxFloor)
                    {
                        if (!(currentSection.roofEnable && currentSection.roofs[currentSection.current].activeSelf))
                        {
                            Animator animator = curtain.GetComponentInChildren<Animator>();
                            animator.SetBool("isUp", true);
                            lockPanel.SetActive(true);
                        }
                    }
                }
                else if (currentSection == underground)
                {
                    Animator animator = curtain.GetComponentInChildren<Animator>();
                    animator.SetBool("isUp", true);
                    lockPanel.SetActive(true);
                }
            }
        }
        else
        {
            // When the first call only armed isTop, this coroutine starts but stops at once
            // because the position is already at 0.999 or more.
            StartCoroutine("ScrollUpDrag");
        }

        UpdateFloorVisible();
    }

    /// <summary>
    /// UI클릭하지 않고 직접 하강 드래그시 처리
    /// </summary>
    private void OnScrollDown()
    {
        currentSection.isButton = false;

        int userMaxFloor = 0;
        if (currentSection == ground)
        {
            userMaxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought();
        }
        else if (currentSection == underground)
        {
            userMaxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfPlantsBought();
        }

        //최하단을 넘었는지 체크
        if (IsScrollBottom())
        {
            // Same gating as OnClickDown: free descent on ground, and for underground a
            // bought-plants check plus no active roof.
            if (currentSection.current > 0)
            {
                if (currentSection == ground)
                {
                    Animator animator = curtain.GetComponentInChildren<Animator>();
                    animator.SetBool("isDown", true);
                    lockPanel.SetActive(true);
                }
                else if (currentSection == underground && (currentSection.maxCount - currentSection.current) * currentSection.floorCountPerSection <= userMaxFloor)
                {
                    if (!(currentSection.roofEnable && currentSection.roofs[currentSection.current].activeSelf))
                    {
                        Animator animator = curtain.GetComponentInChildren<Animator>();
                        animator.SetBool("isDown", true);
                        lockPanel.SetActive(true);
                    }
                }
            }

        }
        else
        {
            StartCoroutine("ScrollDownDrag");
        }

        UpdateFloorVisible();
    }


    #region 애니메이션 이벤트 호출 함수 

    /// <summary>
    ///  방/식물 패널 상승 애니메이션 상태 진입 시 호출
    /// </summary>
    public void UpToSection()
    {
        // Equal sections mean a floor move. After a ground/underground switch they differ, and
        // only visibility is refreshed.
        if (previousSection == currentSection)
        {

            currentSection.current += 1;
            // The floor above is entered from below, so its scroll is set just above the bottom
            // edge.
            currentSection.scrolls[currentSection.current].verticalNormalizedPosition = 0.001f;
            // isTop belongs to the whole section, not one floor, so it is cleared here so the new
            // floor does not count as already at its top.
            currentSection.isTop = false;

        }
        // Runs before previousSection is updated, so after a section switch the old section's
        // panels still get hidden.
        UpdateFloorVisible();

        lockPanel.SetActive(false);
        // Syncing here makes the next UpdateFloorVisible hide the right section and lets later
        // floor moves pass the equality check.
        previousSection = currentSection;
    }

    /// <summary>
    /// 방/식물 패널 하강 애니메이션 상태 진입 시 호출
    /// </summary>
    public void DownToSection()
    {
        if (previousSection == currentSection)
        {
            currentSection.current -= 1;
            // The floor below is entered from above, so it opens near its top at the same 0.9981
            // that ScrollUp leaves.
            currentSection.scrolls[currentSection.current].verticalNormalizedPosition = 0.9981f;
            // Clears the section-wide bottom arm so the new floor does not move down again at
            // once.
            currentSection.isBottom = false;
        }
        UpdateFloorVisible();
        lockPanel.SetActive(false);
        previousSection = currentSection;
    }

    #endregion
}
