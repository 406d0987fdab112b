using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MassiveNumber;

/// <summary>
/// 건물 내부용 방/식물 패널 관리 (층 패널 초기화만 수행)
/// </summary>
public class GamePanelMenu_ING : MonoBehaviour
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
            prePos = 0.5f;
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

    [Header("System Set")]

    [SerializeField]
    private Image groundAndUndergroundIcon;
    [SerializeField]
    private Text groundAndUndergroundText;

    [SerializeField]
    private GameObject curtain;

    [SerializeField]
    private GameObject lockPanel;

    [SerializeField]
    private EventSystem eventSystem;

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
        fgCSVReader.LoadFromResourceFile("Data/PopularityConcept", Encoding.GetEncoding(949), item => {
            int no = int.Parse(!string.IsNullOrEmpty(item["No"]) ? item["No"] : "0");
            BigInteger needTotalKnowhow = BigInteger.Parse(item["필요 누적 명성"]);
            reward.Add(no, needTotalKnowhow);
        });

        //Ground 몇 개의 panel과 scroll가 있는지 카운트
        for (int i = 0; i < ground.maxCount; i++)
        {
            string panelName = ground.prefixName + (i + 1);
            ground.panels.Add(i, transform.Find(panelName).gameObject);
            ground.scrolls.Add(i, transform.Find(panelName + "/" + ground.scrollLayoutName).GetComponent<ScrollRect>());
            if (ground.roofEnable)
                ground.roofs.Add(i, transform.Find(panelName + "/" + ground.scrollLayoutName + "/Panel/" + ground.roofName).gameObject);

        }

        ground.previous = 0;

        //Underground 몇 개의 panel과 scroll가 있는지 카운트
        for (int i = 0; i < underground.maxCount; i++)
        {
            string underPanelName = underground.prefixName + (underground.maxCount - i);
            underground.panels.Add(i, transform.Find(underPanelName).gameObject);
            underground.scrolls.Add(i, transform.Find(underPanelName + "/" + underground.scrollLayoutName).GetComponent<ScrollRect>());
            if (underground.roofEnable)
                underground.roofs.Add(i, transform.Find(underPanelName + "/" + underground.scrollLayoutName + "/Panel/" + underground.roofName).gameObject);
        }

        underground.previous = underground.maxCount - 1;

    }
}
