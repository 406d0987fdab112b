/*
 * Builds the floor screen and the part-timer management screen in code by creating named UI
 * GameObjects and wiring them into Room, Plant, GamePanelMenu, GamePanelMenu_ING, PartTimerSetting
 * and PartTimerDetail, with SceneKit.Set filling fields by name. BuildGamePanel creates five
 * ground panels of six rooms (floors 1–30) and two underground panels of three plants (B1–B6),
 * then the scroll buttons, the curtain animator and the lock panel. BuildPartTimerPanel creates
 * the inactive management screen: three room slots, a list-item template that PartTimerSetting
 * clones, the detail panel and the fire confirmation. Every node goes through Obj, so each one
 * gets a RectTransform before any other component is added.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 층 화면(지상 매장 30층, 지하 발전소, 커튼, 층 이동 버튼)과 알바생 관리 화면을 코드로 구성
/// </summary>
public static class FloorScene
{
    /// <summary>
    /// 지상 패널 수, 패널당 매장 수 (1~30층)
    /// </summary>
    public const int GroundPanels = 5;
    /// <summary>
    /// With GroundPanels this gives 5 × 6 = 30 rooms; room numbers come from (panel − 1) × 6 +
    /// index, so panel 3 holds floors 13 to 18.
    /// </summary>
    public const int RoomsPerPanel = 6;

    /// <summary>
    /// 지하 패널 수, 패널당 발전소 수 (B1~B6)
    /// </summary>
    public const int UndergroundPanels = 2;
    /// <summary>
    /// With UndergroundPanels this gives 2 × 3 = 6 plants, numbered B1 to B6 in the same (panel −
    /// 1) × 3 + index way.
    /// </summary>
    public const int PlantsPerPanel = 3;

    /// <summary>
    /// 매장 슬롯 표시 수
    /// </summary>
    public const int RoomSlots = 3;

    /// <summary>
    /// Number of inactive "trash"-tagged Crap_Image children created inside each room.
    /// </summary>
    private const int OrderImages = 10;
    /// <summary>
    /// Star images per room and per plant, named Star_1 to Star_5.
    /// </summary>
    private const int Stars = 5;

    /// <summary>
    /// One array instance is handed to every Room and Plant as textFloorColors, so all of them
    /// share the same five colors.
    /// </summary>
    private static readonly Color[] gradeColors =
    {
        new Color32(255, 255, 255, 255), new Color32(200, 210, 220, 255), new Color32(255, 205, 60, 255),
        new Color32(150, 235, 255, 255), new Color32(255, 120, 200, 255)
    };

    #region Game Panel

    /// <summary>
    /// GamePanel(GamePanelMenu) : 지상 Floor_1~5, 지하 UnderFloor_1~2, 이동 버튼, 커튼, 잠금 패널
    /// </summary>
    public static GamePanelMenu BuildGamePanel(Transform parent)
    {
        GameObject panel = Obj("GamePanel", parent);
        Transform t = panel.transform;

        // 코인 연출 원본 (비활성 부모 아래에 두고 복제해서 사용)
        Transform prefabs = Obj("Prefabs", t, false).transform;
        // The coin object lives under the inactive Prefabs node, so the original is never shown;
        // every room receives this same object as its coinAnimation.
        GameObject coin = Obj("CoinAnimation", prefabs);
        Animator coinAnimator = Obj("CoinFx_Ani", coin.transform).AddComponent<Animator>();
        coinAnimator.AddState("CoinFx", 1.5f);
        Txt("CoinFx_Score", coinAnimator.transform);

        for (int p = 1; p <= GroundPanels; p++)
        {
            // Only Floor_1 starts active, and only ground panels get a Roof under their content.
            Transform content = BuildFloorPanel(t, "Floor_" + p, p == 1, true);
            // Rooms are created from the top of the panel down, so the highest floor comes first
            // in the hierarchy; for p = 2 the order is Room_12, Room_11, down to Room_7.
            for (int i = RoomsPerPanel; i >= 1; i--)
            {
                BuildRoom(content, (p - 1) * RoomsPerPanel + i, coin);
            }
        }

        for (int p = 1; p <= UndergroundPanels; p++)
        {
            // Underground panels all start inactive and have no roof; plants are created in
            // ascending order, so B1–B3 go in UnderFloor_1 and B4–B6 in UnderFloor_2.
            Transform content = BuildFloorPanel(t, "UnderFloor_" + p, false, false);
            for (int i = 1; i <= PlantsPerPanel; i++)
            {
                BuildPlant(content, (p - 1) * PlantsPerPanel + i);
            }
        }

        // 층 이동 버튼
        Transform buttons = Obj("ScrollButtLayout", t).transform;
        Btn("UpScrollButt", buttons);
        Btn("DownScrollButt", buttons);
        // The ground/underground switch button; its Icon and Text are handed to both menu
        // components so they update the same objects.
        Button sectionButton = Btn("DownFloorOnButt", buttons);
        Image sectionIcon = Img("Icon", sectionButton.transform);
        Text sectionText = Txt("Text", sectionButton.transform);

        // 커튼 : 올라감/내려감 상태에 들어가면 층 이동, 나오면 플래그 해제
        GameObject curtain = Obj("Curtain", t);
        Image curtainImage = Img("CurtainAni", curtain.transform);
        Animator curtainAnimator = curtainImage.gameObject.AddComponent<Animator>();
        // One behaviour instance is attached to both curtain states, which are driven by the isUp
        // and isDown parameters.
        GamePanelMenuCurtainAnimation curtainBehaviour = ScriptableObject.CreateInstance<GamePanelMenuCurtainAnimation>();
        curtainAnimator.AddState("Curtain_Up", 0.5f, "isUp", curtainBehaviour);
        curtainAnimator.AddState("Curtain_Down", 0.5f, "isDown", curtainBehaviour);

        // Lock panel starts inactive; both menus receive this same object.
        GameObject lockPanel = Img("LockPanel", t, false).gameObject;

        // 튜토리얼(DialogConcept 연동 태그)이 찾는 오브젝트
        const string room1 = "Floor_1/Scroll/Panel/Room_1/";
        // These paths must follow the names built by BuildFloorPanel (name/Scroll/Panel) and
        // BuildRoom; Transform.Find also reaches inactive children such as Open, but if a name
        // changes it returns null and .gameObject throws.
        t.Find(room1 + "frame/Cover/BuyButton").gameObject.tag = "Tutorial_BuyRoom";
        t.Find(room1 + "frame").gameObject.tag = "Tutorial_Highlight";
        t.Find(room1 + "frame/Open/UpgradeButton").gameObject.tag = "Tutorial_UpgradeRoom";
        t.Find("UnderFloor_1/Scroll/Panel/Plant_B1/frame/Cover/BuyButton").gameObject.tag = "Tutorial_BuyPlant";
        sectionButton.gameObject.tag = "Tutorial_Underground";

        // Each Section call creates a new instance, so the two menu components get separate but
        // identical section settings for the same panels.
        GamePanelMenu menu = panel.AddComponent<GamePanelMenu>();
        SceneKit.Set(menu, "ground", Section<GamePanelMenu.Section>("Floor_", true, GroundPanels, RoomsPerPanel, "Icon_Underground", "GamePanel_ToUnderground"));
        SceneKit.Set(menu, "underground", Section<GamePanelMenu.Section>("UnderFloor_", false, UndergroundPanels, PlantsPerPanel, "Icon_Ground", "GamePanel_ToGround"));
        SetFields(menu, sectionIcon, sectionText, curtain, lockPanel);

        // 건물 내부용 패널 관리 (같은 패널을 초기화만 함)
        GamePanelMenu_ING menuIng = panel.AddComponent<GamePanelMenu_ING>();
        SceneKit.Set(menuIng, "ground", Section<GamePanelMenu_ING.Section>("Floor_", true, GroundPanels, RoomsPerPanel, "Icon_Underground", "GamePanel_ToUnderground"));
        SceneKit.Set(menuIng, "underground", Section<GamePanelMenu_ING.Section>("UnderFloor_", false, UndergroundPanels, PlantsPerPanel, "Icon_Ground", "GamePanel_ToGround"));
        SetFields(menuIng, sectionIcon, sectionText, curtain, lockPanel);

        // Only the GamePanelMenu is returned; the GamePanelMenu_ING component is reachable from
        // the same GameObject.
        return menu;
    }

    /// <summary>
    /// Taking a MonoBehaviour lets this serve both menu types, because SceneKit.Set works by field
    /// name and not by type.
    /// </summary>
    private static void SetFields(MonoBehaviour menu, Image icon, Text text, GameObject curtain, GameObject lockPanel)
    {
        SceneKit.Set(menu, "groundAndUndergroundIcon", icon);
        SceneKit.Set(menu, "groundAndUndergroundText", text);
        SceneKit.Set(menu, "curtain", curtain);
        SceneKit.Set(menu, "lockPanel", lockPanel);
    }

    /// <summary>
    /// 섹션 설정 (GamePanelMenu.Section 과 GamePanelMenu_ING.Section 이 같은 필드를 가짐)
    /// </summary>
    private static T Section<T>(string prefix, bool roof, int maxCount, int perSection, string icon, string textKey) where T : new()
    {
        // The new() constraint requires a parameterless constructor, which both Section types
        // need.
        T section = new T();
        SceneKit.Set(section, "prefixName", prefix);
        SceneKit.Set(section, "scrollLayoutName", "Scroll");
        SceneKit.Set(section, "roofEnable", roof);
        SceneKit.Set(section, "roofName", "Roof");
        SceneKit.Set(section, "maxCount", maxCount);
        SceneKit.Set(section, "floorCountPerSection", perSection);
        // Every call loads all sprites of the atlas and keeps the first one whose name matches; if
        // none matches, FirstOrDefault leaves buttonIcon null.
        SceneKit.Set(section, "buttonIcon", Resources.LoadAll<Sprite>("AtlasIMG/UpDownRoom_Atlas").FirstOrDefault(sprite => sprite.name == icon));
        SceneKit.Set(section, "buttonLocalizationText", textKey);
        return section;
    }

    /// <summary>
    /// 층 패널 : name/Scroll(ScrollRect)/Panel(내용) [+ Panel/Roof]; 방/발전소의 parent.parent.parent 가 패널
    /// </summary>
    private static Transform BuildFloorPanel(Transform parent, string name, bool active, bool roof)
    {
        GameObject panel = Obj(name, parent, active);
        // Builds name/Scroll/Panel, with Panel as the ScrollRect content; rooms and plants become
        // children of Panel, so the floor panel is their parent.parent.parent.
        ScrollRect scroll = SceneKit.Obj<ScrollRect>("Scroll", panel.transform);
        GameObject content = Obj("Panel", scroll.transform);
        scroll.content = content.GetComponent<RectTransform>();
        if (roof)
        {
            // The roof is created inactive inside the scrolled content.
            Img("Roof", content.transform, false);
        }
        return content.transform;
    }

    /// <summary>
    /// 매장 한 층 (Room 이 찾는 경로와 인스펙터 필드 전부)
    /// </summary>
    private static Room BuildRoom(Transform parent, int floor, GameObject coinAnimation)
    {
        GameObject go = Obj("Room_" + floor, parent);
        Transform t = go.transform;

        Image frame = Img("frame", t);
        // Open starts inactive while Cover stays active, so a new room shows its purchase cover
        // first.
        Image open = Img("Open", frame.transform, false);
        Transform info = Obj("Floor_Info", open.transform).transform;
        Button ptButton = Btn("PTList_Btn", info);
        Image ptImage = Img("PT_Slot", ptButton.transform);
        Text textFloor = Txt("FloorText", info);
        Image gradeImage = Img("GradeImage", info);
        // The discard drops the gauge image, because Room has no field for the grade slider's
        // image.
        Slider sliderGrade = Sld("GradeSlider", info, out _);
        Text textLevel = Txt("LevelText", info);
        Image[] stars = StarImages(info);
        Txt("TotalUsingPower", Obj("Total_Bg", open.transform).transform);

        Button orderButton = Btn("Order_Btn", open.transform);
        Image satisfaction = Img("Satisfaction", orderButton.transform);
        Image orderImage;
        // Sld hands back the slider's own Image; it becomes the room's orderImage, and the same
        // applies to productionImage below.
        Slider sliderOrder = Sld("OrderSlider", orderButton.transform, out orderImage);

        Transform income = Obj("Income", open.transform).transform;
        Image productionImage;
        Slider sliderCoin = Sld("CoinSlider", income, out productionImage);
        Text coinTime = Txt("CoinMakingTime", income);

        GameObject ptOrder = Obj("PTOrder", open.transform);
        Slider ptOrderSlider = Sld("PTOrderSlider", ptOrder.transform, out _);
        Animator ptOrderAnimator = ptOrder.AddComponent<Animator>();
        // The PT_Order state runs a PartTimerOrderTiming behaviour and is driven by the isActive
        // parameter.
        ptOrderAnimator.AddState("PT_Order", 0.5f, "isActive", ScriptableObject.CreateInstance<PartTimerOrderTiming>());

        // Passing true gives room buttons both Coin and Power texts, which are read back below for
        // the buy and upgrade cost fields.
        Button upgrade = UpgradeButton<RoomUpgradeButton>("UpgradeButton", open.transform, true);

        Image blinkImage = Img("UpgradeBlink", frame.transform);
        Animator blink = blinkImage.gameObject.AddComponent<Animator>();
        blink.AddState("Room_Fx", 1f, "Room_Fx_Play", ScriptableObject.CreateInstance<RoomUpgradeBlinkAnimation>());

        Image cover = Img("Cover", frame.transform);
        Button buy = UpgradeButton<RoomUpgradeButton>("BuyButton", cover.transform, true);

        Transform inside = Obj("Inside_State", t).transform;
        // Creates Crap_Image_1 to Crap_Image_10, all inactive and tagged "trash".
        for (int i = 1; i <= OrderImages; i++)
        {
            Img("Crap_Image_" + i, inside, false).gameObject.tag = "trash";
        }
        Obj("PartTimer_Sit", inside);
        Img("PT_InGameSlot", Obj("PartTimer_Sit_Back", inside).transform);
        List<Image> npcs = new List<Image> { Img("Npc_1", inside), Img("Npc_2", inside) };

        Image floorState = Img("FloorState", t);

        // Public fields are assigned directly, while the rest go through SceneKit.Set, so every
        // string below must match a Room field name exactly.
        Room room = go.AddComponent<Room>();
        room.floor = floor;
        room.floorCover = cover;
        room.floorImage = open;
        room.floorState = floorState;
        room.coinAnimation = coinAnimation;
        room.sliderOrder = sliderOrder;
        room.sliderCoinMaking = sliderCoin;
        SceneKit.Set(room, "npcImages", npcs);
        SceneKit.Set(room, "partTimerImage", new List<Image> { ptImage });
        SceneKit.Set(room, "buttonBuy", buy);
        // silver and power were filled by UpgradeButton when the button was built, so these reads
        // return the Coin and Power texts under that button.
        SceneKit.Set(room, "textBuyCoin", buy.GetComponent<RoomUpgradeButton>().silver);
        SceneKit.Set(room, "textBuyPower", buy.GetComponent<RoomUpgradeButton>().power);
        SceneKit.Set(room, "buyImage", buy.GetComponent<Image>());
        SceneKit.Set(room, "buttonUpgrade", upgrade);
        SceneKit.Set(room, "textUpgradeCoin", upgrade.GetComponent<RoomUpgradeButton>().silver);
        SceneKit.Set(room, "textUpgradePower", upgrade.GetComponent<RoomUpgradeButton>().power);
        SceneKit.Set(room, "upgradeImage", upgrade.GetComponent<Image>());
        SceneKit.Set(room, "upgradeBlink", blink);
        SceneKit.Set(room, "upgradeBlinkImage", blinkImage);
        SceneKit.Set(room, "textFloor", textFloor);
        SceneKit.Set(room, "imageStars", stars);
        SceneKit.Set(room, "sliderGrade", sliderGrade);
        SceneKit.Set(room, "textLevel", textLevel);
        SceneKit.Set(room, "gradeImage", gradeImage);
        SceneKit.Set(room, "textFloorColors", gradeColors);
        SceneKit.Set(room, "imageSatisfaction", satisfaction);
        SceneKit.Set(room, "orderImage", orderImage);
        SceneKit.Set(room, "ptOrderAnimator", ptOrderAnimator);
        SceneKit.Set(room, "ptOrderSlider", ptOrderSlider);
        SceneKit.Set(room, "productionImage", productionImage);
        SceneKit.Set(room, "textCoinMakingTime", coinTime);
        return room;
    }

    /// <summary>
    /// 발전소 한 층 (Plant 의 인스펙터 필드)
    /// </summary>
    private static Plant BuildPlant(Transform parent, int floor)
    {
        // Named Plant_B plus the running number, so floor 4 becomes Plant_B4, the name the
        // tutorial path looks up for B1.
        GameObject go = Obj("Plant_B" + floor, parent);
        Transform t = go.transform;

        Image frame = Img("frame", t);
        Image open = Img("Open", frame.transform, false);
        Text textFloor = Txt("FloorText", open.transform);
        Image gradeImage = Img("GradeImage", open.transform);
        Slider sliderGrade = Sld("GradeSlider", open.transform, out _);
        Text textLevel = Txt("LevelText", open.transform);
        Image[] stars = StarImages(open.transform);
        Image productionImage;
        Slider sliderPower = Sld("PowerSlider", open.transform, out productionImage);
        Text powerText = Txt("PowerText", open.transform);
        // false means plant buttons get only a Coin text; Plant receives no power cost texts.
        Button upgrade = UpgradeButton<PlantUpgradeButton>("UpgradeButton", open.transform, false);

        Image cover = Img("Cover", frame.transform);
        Button buy = UpgradeButton<PlantUpgradeButton>("BuyButton", cover.transform, false);

        Plant plant = go.AddComponent<Plant>();
        plant.floor = floor;
        plant.floorCover = cover;
        plant.floorImage = open;
        plant.buttonBuy = buy;
        plant.textBuyCoin = buy.GetComponent<PlantUpgradeButton>().silver;
        plant.buyImage = buy.GetComponent<Image>();
        plant.buttonUpgrade = upgrade;
        plant.textUpgradeCoin = upgrade.GetComponent<PlantUpgradeButton>().silver;
        plant.upgradeImage = upgrade.GetComponent<Image>();
        plant.textFloor = textFloor;
        plant.textLevel = textLevel;
        plant.gradeImage = gradeImage;
        plant.productionImage = productionImage;
        // The plant's power text and power slider fill the same field names that rooms use for
        // coin making (textCoinMakingTime, sliderCoinMaking).
        plant.textCoinMakingTime = powerText;
        plant.imageStars = stars;
        plant.sliderGrade = sliderGrade;
        plant.sliderCoinMaking = sliderPower;
        plant.textFloorColors = gradeColors;
        return plant;
    }

    /// <summary>
    /// 구매/업그레이드 버튼 : Button + Image + 비용 표시 컴포넌트 (Coin, Power 텍스트)
    /// </summary>
    private static Button UpgradeButton<T>(string name, Transform parent, bool power) where T : MonoBehaviour
    {
        Button button = Btn(name, parent);
        // The cost component sits on the button object itself, which is why callers reach it with
        // GetComponent on the returned Button.
        T cost = button.gameObject.AddComponent<T>();
        SceneKit.Set(cost, "silver", Txt("Coin", button.transform));
        // power is only set when requested, so a PlantUpgradeButton's power field is never
        // assigned here.
        if (power)
        {
            SceneKit.Set(cost, "power", Txt("Power", button.transform));
        }
        return button;
    }

    private static Image[] StarImages(Transform parent)
    {
        Transform stars = Obj("Stars", parent).transform;
        Image[] images = new Image[Stars];
        for (int i = 0; i < Stars; i++)
        {
            // Star images are created inactive.
            images[i] = Img("Star_" + (i + 1), stars, false);
        }
        return images;
    }

    #endregion

    #region Part Timer Panel

    /// <summary>
    /// 알바생 관리 화면 (시작 시 비활성) : 매장 슬롯, 보유 목록, 상세 창, 해고 확인, 닫기 버튼
    /// </summary>
    public static GameObject BuildPartTimerPanel(Transform parent)
    {
        // The screen starts inactive, so PartTimerSetting added below does not run Awake until the
        // panel is first shown; every field is filled before Awake subscribes the slot and fire
        // buttons.
        GameObject panel = Obj("PartTimerPanel", parent, false);
        Transform t = panel.transform;
        panel.AddComponent<Image>();

        Txt("Title", t, "알바생 관리");
        // The close button does not hide the panel directly; it asks
        // GameManager.HidePartTimerSetting to do it.
        Btn("CloseButton", t).onClick.AddListener(() => GenericSingleton<GameManager>.instance.HidePartTimerSetting());

        // 매장 슬롯 (PartTimerSlot : 부모 ParttimerBox, 그 위 Deployed Pannel)
        Transform deployed = Obj("Deployed Pannel", t).transform;
        Transform box = Obj("ParttimerBox", deployed).transform;
        List<PartTimerSlot> slots = new List<PartTimerSlot>();
        // Creates PTSlot_1 to PTSlot_3 under ParttimerBox; list index i − 1 becomes the slot index
        // that PartTimerSetting.Awake hooks to OnSlotClick.
        for (int i = 1; i <= RoomSlots; i++)
        {
            PartTimerSlot slot = Slot("PTSlot_" + i, box);
            // The Button must be present before Awake, which only adds a click listener to slots
            // that have one.
            slot.gameObject.AddComponent<Button>();
            slots.Add(slot);
        }

        // 보유 목록 : Scroll View/CharacterSlot/PartTimer_Panel/PartTimerUI_ListSlot (n)
        ScrollRect scroll = SceneKit.Obj<ScrollRect>("Scroll View", deployed);
        GameObject viewport = Img("CharacterSlot", scroll.transform).gameObject;
        GameObject content = Obj("PartTimer_Panel", viewport.transform);
        scroll.content = content.GetComponent<RectTransform>();

        // 목록 항목 원본 (비활성 부모 아래, PartTimerSetting 이 복제)
        Transform templates = Obj("Templates", t, false).transform;
        // The template itself is active but sits under the inactive Templates node, so it stays
        // hidden while its clones, placed under an active parent, show.
        GameObject template = PartTimerItem("PartTimerUI_ListSlot", templates, false);
        template.AddComponent<Button>();
        PartTimerListItem listItem = template.AddComponent<PartTimerListItem>();

        PartTimerDetail detail = BuildDetailPanel(t);

        // 해고 확인
        GameObject fired = Img("FiredPanel", t, false).gameObject;
        Txt("Description", fired.transform, "해고하시겠습니까?");
        Text firedText = Txt("Text", fired.transform);
        Button firedOk = Btn("OkButton", fired.transform);
        Button firedCancel = Btn("CancelButton", fired.transform);

        PartTimerSetting setting = panel.AddComponent<PartTimerSetting>();
        // Like the Room fields, these strings must match PartTimerSetting's private serialized
        // field names.
        SceneKit.Set(setting, "slots", slots);
        SceneKit.Set(setting, "listContent", content.transform);
        SceneKit.Set(setting, "listItemTemplate", listItem);
        SceneKit.Set(setting, "detailPanel", detail);
        SceneKit.Set(setting, "firedPanel", fired);
        SceneKit.Set(setting, "firedText", firedText);
        SceneKit.Set(setting, "firedOkButton", firedOk);
        SceneKit.Set(setting, "firedCancelButton", firedCancel);
        return panel;
    }

    /// <summary>
    /// 상세 창 (PartTimerSetting 의 바로 아래 자식) : 능력치, 이야기/의상/합성 탭
    /// </summary>
    private static PartTimerDetail BuildDetailPanel(Transform parent)
    {
        GameObject go = Obj("DetailPanel", parent, false);
        Transform p = Img("Panel", go.transform).transform;

        Btn("ReturnButton", p);
        Btn("FiredButton", p);
        Transform tabs = Obj("TabButtonsPanel", p).transform;
        Btn("Button1", tabs);
        Btn("Button2", tabs);
        Btn("Button3", tabs);

        // 합성 탭이 처음에 켜져 있어야 목록 항목들이 Awake 를 마침
        Transform story = TabContent("ScrollView_Story", p, false);
        Txt("Text", SceneKit.Obj<PTStoryListItem>("PTStoryListItem", story).transform);
        Transform costum = TabContent("ScrollView_Costum", p, false);
        Img("Image", SceneKit.Obj<PTCostumListItem>("PTCostumListItem", costum).transform);
        Transform reinforce = TabContent("ScrollView_Reinforce", p, true);
        // reinforce is Content, so parent.parent is the ScrollView_Reinforce object and this Text
        // becomes its direct child.
        Txt("Text", reinforce.parent.parent);
        // Rows are named PartTimerUI_ReinforceListSlot (0) up to (count − 1); if the constant row
        // is missing, the count is 0 and no rows are created.
        for (int i = 0; i < MaxPartTimers(); i++)
        {
            PartTimerItem("PartTimerUI_ReinforceListSlot (" + i + ")", reinforce, true).AddComponent<PTReinForceListItem>();
        }

        // Slider order is Dex, Cha, Luk, Pro, Exp, and the indexes below assign them to the
        // matching detail fields in that same order.
        Slider[] sliders = new Slider[5];
        string[] sliderNames = { "DexSlider", "ChaSlider", "LukSlider", "ProSlider", "ExpSlider" };
        for (int i = 0; i < sliders.Length; i++)
        {
            sliders[i] = Sld(sliderNames[i], p, out _);
        }

        PartTimerDetail detail = go.AddComponent<PartTimerDetail>();
        SceneKit.Set(detail, "image_", Img("Character_Image", p));
        // Each text object is named after the PartTimerDetail field it fills, so one string serves
        // as both object name and field name.
        foreach (string field in new[] { "partTimerName", "levelText", "agility", "charm", "luck", "skill", "expNow", "expMax",
            "orderProcessingFrequency", "tipGainRate", "criticalGainRate", "orderExperienceRate" })
        {
            SceneKit.Set(detail, field, Txt(field, p));
        }
        SceneKit.Set(detail, "dexSlider", sliders[0]);
        SceneKit.Set(detail, "chaSlider", sliders[1]);
        SceneKit.Set(detail, "lukSlider", sliders[2]);
        SceneKit.Set(detail, "proSlider", sliders[3]);
        SceneKit.Set(detail, "expSlider", sliders[4]);
        return detail;
    }

    /// <summary>
    /// 탭 스크롤 : name(ScrollRect)/Viewport/Content, Content 를 돌려줌
    /// </summary>
    private static Transform TabContent(string name, Transform parent, bool active)
    {
        // Builds name/Viewport/Content and returns Content, the RectTransform set as the scroll
        // content.
        ScrollRect scroll = SceneKit.Obj<ScrollRect>(name, parent, active);
        GameObject viewport = Img("Viewport", scroll.transform).gameObject;
        scroll.content = Obj("Content", viewport.transform).GetComponent<RectTransform>();
        return scroll.content;
    }

    /// <summary>
    /// 알바생 목록 한 줄 (PartTimerListItem / PTReinForceListItem 이 찾는 경로)
    /// </summary>
    private static GameObject PartTimerItem(string name, Transform parent, bool reinforce)
    {
        GameObject go = Img(name, parent).gameObject;
        Transform t = go.transform;
        Txt("PTName_Text", t);
        // Reinforce rows nest the level text one level deeper, under an extra Text node.
        Txt("Text_PTLevel", reinforce ? Obj("Text", t).transform : t);
        // Creates PTAttribute_Text_1 to PTAttribute_Text_4, each holding a Variable_Text child.
        for (int i = 1; i <= 4; i++)
        {
            Txt("Variable_Text", Obj("PTAttribute_Text_" + i, t).transform);
        }
        // Each row embeds a full PartTimerSlot for its portrait.
        Slot("EmptySlot", t);
        Transform exp = Obj("EXP_Panel", t).transform;
        Txt("Text_EXPNow", exp);
        Txt("Text_EXPGoal", exp);
        Btn("TrashButton", t);
        return go;
    }

    /// <summary>
    /// 알바생 슬롯 : Image + PartTimerSlot, MaskImage/Character_IMG, ItUse/Text
    /// </summary>
    private static PartTimerSlot Slot(string name, Transform parent)
    {
        GameObject go = Img(name, parent).gameObject;
        Img("Character_IMG", Img("MaskImage", go.transform).transform);
        // The ItUse marker and its text start inactive.
        Txt("Text", Img("ItUse", go.transform, false).transform);
        return go.AddComponent<PartTimerSlot>();
    }

    #endregion

    #region Helpers

    /// <summary>
    /// 합성 목록 줄 수 = 상수 데이터의 "직원 최대 슬롯" (PartTimerDetail 이 그만큼의 줄을 이름으로 찾음)
    /// </summary>
    private static int MaxPartTimers()
    {
        int count = 0;
        // The CSV is read with code page 949; for every row whose kind column equals the label,
        // the initial-value column is parsed, so the last matching row wins and a non-numeric
        // value makes int.Parse throw.
        fgCSVReader.LoadFromResourceFile("Data/ConstantValueConcept", Encoding.GetEncoding(949), line =>
        {
            if (line["종류"] == "직원 최대 슬롯")
            {
                count = int.Parse(line["초기값"]);
            }
        });
        return count;
    }

    private static GameObject Obj(string name, Transform parent, bool active = true)
    {
        // UI 오브젝트는 모두 RectTransform 을 가짐
        GameObject go = SceneKit.Obj(name, parent, active);
        // RectTransform is added before any UI component, so later lookups such as
        // scroll.content's GetComponent<RectTransform> find it.
        go.AddComponent<RectTransform>();
        return go;
    }

    private static Image Img(string name, Transform parent, bool active = true)
    {
        return Obj(name, parent, active).AddComponent<Image>();
    }

    private static Text Txt(string name, Transform parent, string text = "")
    {
        // Text objects are always created active and start with the given text, empty by default.
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Button Btn(string name, Transform parent)
    {
        // A button is an Image plus a Button on the same object, which is why callers can
        // GetComponent<Image> on a returned button.
        return Img(name, parent).gameObject.AddComponent<Button>();
    }

    /// <summary>
    /// 슬라이더 : 게이지 이미지가 슬라이더 오브젝트 자체에 있음 (GetComponentInChildren&lt;Image&gt; 가 꺼진 층에서도 찾도록)
    /// </summary>
    private static Slider Sld(string name, Transform parent, out Image gauge)
    {
        // The gauge image sits on the slider object itself and is also handed back through out, so
        // callers can store it or discard it with _.
        gauge = Img(name, parent);
        return gauge.gameObject.AddComponent<Slider>();
    }

    #endregion
}
