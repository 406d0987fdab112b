/*
 * Builds the whole game hierarchy in code: a GameManager, a row of root singleton objects, and
 * three root canvases for the splash, loading and main game screens. SceneKit.Set fills serialized
 * fields by member name, so a misspelled name throws MissingMemberException while the scene is
 * being built. The Obj, Ui, Label, Img, Btn and Sp helpers at the end create every UI object, and
 * each builder hands back the references that later steps need. Call order matters. BuildTopBar
 * stores the open-bonus panel before BuildReport reads it, and the tab buttons from BuildLowBar
 * are passed on to BuildDialog. Most menu panels are created inactive, and PanelOpenedState shows
 * or hides the first child of the open-bonus panel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 게임 씬을 코드로 구성 (씬 파일 대신)
/// 루트: GameManager, 싱글톤들, Canvas_Splash, Canvas_Loading, Canvas_GameMain(MainMenu)
/// 층(GamePanel)과 알바생 화면은 FloorScene이 만든다.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// The GameManager is created first so that every later step can assign its fields. Its canvas
    /// fields are filled only at the end, after all three canvases exist.
    /// </summary>
    public static void Build()
    {
        GameManager gameManager = SceneKit.Obj<GameManager>("GameManager", null);
        SceneKit.Set(gameManager, "font", new Font("DefaultFont"));

        // Singletons are created before any canvas, so they already exist while the UI is being
        // wired.
        BuildSingletons();

        // Splash
        Canvas splash = Ui<Canvas>("Canvas_Splash", null);
        splash.gameObject.AddComponent<SplashScreen>().splashImage = Img("SplashImage", splash.transform);

        // Loading
        Canvas loading = Ui<Canvas>("Canvas_Loading", null, false);
        // The loading canvas object holds both the loading bar logic and a FlowText. The object
        // built below only supplies their references.
        FakeLoadingBar loadingBar = loading.gameObject.AddComponent<FakeLoadingBar>();
        FlowText loadingFlow = loading.gameObject.AddComponent<FlowText>();
        Transform loadingPanel = Obj("LoadingPanel", loading.transform);
        Img("Logo_Kr", loadingPanel);
        Img("Logo_Eg", loadingPanel);
        // The member names "loadingBar" and "statusText" must match fields or properties on
        // FakeLoadingBar, including private ones declared on base types, or SceneKit.Set throws.
        SceneKit.Set(loadingBar, "loadingBar", Ui<Slider>("LoadingBar", loadingPanel));
        SceneKit.Set(loadingBar, "statusText", Label("StatusText", loadingPanel));
        // The scrolling label sits under FlowPanel inside the loading panel. The "{0}" in the
        // keyword string is left for FlowText to fill.
        Flow(loadingFlow, Label("Text", Obj("FlowPanel", loadingPanel)), "Flow_Text_{0}");
        // 서버 시간 동기화는 로딩 화면과 함께 시작 (FakeLoadingBar가 IsDone을 등록한 뒤에 끝나야 함)
        SceneKit.Obj<GlobalTimeServerManager>("GlobalTimeServerManager", loading.transform);
        // The loading canvas gets its own common popup instance, separate from the one built for
        // the main canvas further down.
        gameManager.loadingCommonPopupPanel = BuildCommonPopup(loading.transform);

        // Game main: MainMenu가 루트에 있어야 함 (transform.root.GetComponent<MainMenu>())
        Canvas gameMain = Ui<Canvas>("Canvas_GameMain", null);
        FlowText mainFlow = gameMain.gameObject.AddComponent<FlowText>();
        gameMain.gameObject.AddComponent<MainMenu>();
        Transform main = gameMain.transform;

        // The game panel is the first child built under the main canvas, and its root object is
        // kept on GameManager.
        gameManager.gamePanelMenu = FloorScene.BuildGamePanel(main);
        BuildTopBar(gameManager, main, mainFlow);
        List<GameObject> openTags = BuildLowBar(main);
        BuildMarketing(main);
        BuildReinforce(main);
        BuildPurchase(main);
        // BuildReport reads gameManager.openBonusPanel here, so BuildTopBar must already have run;
        // otherwise null would be stored as the report's reopenBonusPanel. The returned
        // ReportPanel is then given to BuildOffice.
        BuildOffice(main, BuildReport(main, gameManager.openBonusPanel));
        BuildAchievements(main);
        BuildOption(main);
        gameManager.partTimerPanel = FloorScene.BuildPartTimerPanel(main);
        // This is a second, independent CommonPopupPanel, stored in a different GameManager field
        // from the loading one.
        gameManager.gameCommonPopupPanel = BuildCommonPopup(main);
        // The dialog is built last and receives the same list instance of tab buttons that
        // BuildLowBar created.
        BuildDialog(main, openTags);

        SceneKit.Set(gameManager, "splash", splash);
        SceneKit.Set(gameManager, "loading", loading);
        SceneKit.Set(gameManager, "gameMain", gameMain);
    }

    #region Singletons

    /// <summary>
    /// Creates GameSetting, fills in its generated audio clips and number suffixes, then adds the
    /// other singletons as separate root objects. The suffix array has 27 entries: index 0 is the
    /// empty string and indexes 1 to 26 are "A" to "Z".
    /// </summary>
    private static void BuildSingletons()
    {
        GameSetting setting = SceneKit.Obj<GameSetting>("GameSetting", null);
        // GetFields() with no binding flags returns only public fields, so only public AudioClip
        // fields receive a clip. Each one is named after its field.
        foreach (FieldInfo field in typeof(GameSetting).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            // Each clip is 44100 samples of one channel at 44100 Hz, so it lasts one second. No
            // sample data is written here.
            field.SetValue(setting, AudioClip.Create(field.Name, 44100, 1, 44100, false));
        }
        // 자릿수 3개(radixCount)마다 한 단위: 1000 = 1.00A, 1000000 = 1.00B ...
        setting.symbolOfNumbers = new[] { "" }.Concat(Enumerable.Range('A', 26).Select(c => ((char)c).ToString())).ToArray();

        // Each singleton gets its own root GameObject, named after its type.
        SceneKit.Obj<BGMPlayer>("BGMPlayer", null);
        SceneKit.Obj<EffectPlayer>("EffectPlayer", null);
        SceneKit.Obj<LocalizationManager>("LocalizationManager", null);
        SceneKit.Obj<ConstantValueManager>("ConstantValueManager", null);
        SceneKit.Obj<DataController>("DataController", null);
        SceneKit.Obj<CloudPlayerPrefs>("CloudPlayerPrefs", null);
        SceneKit.Obj<FirebaseHelper>("FirebaseHelper", null);
        SceneKit.Obj<PlayGameServicesHelper>("PlayGameServicesHelper", null);
        SceneKit.Obj<GoogleSignInHelper>("GoogleSignInHelper", null);
        SceneKit.Obj<ConditionChecker>("ConditionChecker", null);
    }

    #endregion

    #region Main menu bars

    /// <summary>
    /// Wires the top bar. Each currency on GameManager gets a one-element Text list starting at
    /// "0", and the main FlowText gets its labels.
    /// </summary>
    private static void BuildTopBar(GameManager gameManager, Transform main, FlowText mainFlow)
    {
        Transform top = Obj("C_TopUIBar", main);
        gameManager.goldTexts = new List<Text> { Label("Text", Obj("Gold", top), "0") };
        gameManager.silverTexts = new List<Text> { Label("Text", Obj("Silver", top), "0") };
        gameManager.freePowerTexts = new List<Text> { Label("Text", Obj("Power", top), "0") };
        gameManager.ideaTexts = new List<Text> { Label("Text", Obj("Idea", top), "0") };
        gameManager.knowhowTexts = new List<Text> { Label("Text", Obj("Knowhow", top), "0") };

        // The ranking button has no listener and no label, so Btn gives it no "Text" child.
        Btn("Btt_Ranking", top);
        Btn("Btt_Achievements", top, null, "@local:Menu_Achievements");
        Btn("Btt_Option", top, null, "@local:Menu_Option");

        // 오픈빨(재오픈 보너스) 패널: Business가 isOpened를 켜고 GameManager가 끈다
        GameObject openBonus = Obj("OpenBonusPanel", top).gameObject;
        // The "Opened" state carries PanelOpenedState, which reads the "isOpened" bool on every
        // state update.
        openBonus.AddComponent<Animator>().AddState("Opened", float.MaxValue, "isOpened", ScriptableObject.CreateInstance<PanelOpenedState>());
        gameManager.openBonusPanel = openBonus;

        // The main FlowText is configured the same way as the loading one, with its scrolling
        // label under the top bar's FlowPanel.
        Flow(mainFlow, Label("Text", Obj("FlowPanel", top)), "Flow_Text_{0}");
        // The marketing rate label starts at "x1".
        SceneKit.Set(mainFlow, "marketingText", Label("Text", Obj("MarketingRate", top), "x1"));
        // This inactive Text is the only child of OpenBonusPanel. It is therefore child 0, the
        // object that PanelOpenedState switches on and off, and it is also FlowText's
        // superBonusText.
        SceneKit.Set(mainFlow, "superBonusText", Ui<Text>("Text", openBonus.transform, false));
    }

    /// <summary>
    /// 하단 메뉴: 탭 버튼은 튜토리얼 대화가 열어줄 때까지 CanvasGroup으로 잠김 (DialogManager.openTags; MainMenu.AllButtonEnabled는 풀지 않음)
    /// </summary>
    private static List<GameObject> BuildLowBar(Transform main)
    {
        // Order matches the menu array: index 0 is Marketing and index 4 is Office.
        List<GameObject> openTags = new List<GameObject>();
        Transform layout = Obj("Butt_Layout", Obj("C_LowUIBar", main));
        foreach (string menu in new[] { "Marketing", "Research", "Home", "Purchase", "Office" })
        {
            // The label keeps the "@local:" prefix, so each tab text gets a LocalizedText, for
            // example with the key "@local:Menu_Office".
            Button button = Btn("Butt_" + menu, layout, null, "@local:Menu_" + menu);
            button.gameObject.AddComponent<CanvasGroup>().interactable = false;
            // The tag repeats the menu name, for example "Menu_Research".
            button.tag = "Menu_" + menu;
            // Only the Home tab's Push image starts visible; the other four are created inactive.
            Img("Push", button.transform).gameObject.SetActive(menu == "Home");
            openTags.Add(button.gameObject);
        }
        // The bulk purchase button is not added to openTags and gets no CanvasGroup, so it is not
        // locked like the tabs. Its child label is named "Icon", not "Text", and shows "X 1".
        Label("Icon", Btn("Butt_BulkPurchase", layout).transform, "X 1");
        return openTags;
    }

    #endregion

    #region Menu panels

    /// <summary>
    /// Builds the inactive marketing panel: three rolling sets with click handlers on the Marketing
    /// component, a re-roll popup and a lock panel.
    /// </summary>
    private static void BuildMarketing(Transform main)
    {
        Transform panel = Obj("MarketingPanel", main, false);
        Marketing marketing = panel.gameObject.AddComponent<Marketing>();
        Animator animator = panel.gameObject.AddComponent<Animator>();
        // Two animator states are added, each with its own parameter name.
        animator.AddState("DownOn", 1f, "downOn");
        animator.AddState("Sexydobal", 1f, "Sexydobal");

        SceneKit.Set(marketing, "beltImage", Img("BeltImage", panel));
        // The ads set is built with useText false, so its useText field stays null. The other two
        // sets get a UseText label.
        Marketing.RollingSet rollingAds = Rolling("Rolling_Ads", panel, marketing.onAdsClick, false);
        // The ads button is tagged so it can be found by tag.
        rollingAds.button.tag = "Tutorial_MarketingAds";
        SceneKit.Set(marketing, "rollingAds", rollingAds);
        SceneKit.Set(marketing, "rollingIdea", Rolling("Rolling_Idea", panel, marketing.onIdeaClick));
        SceneKit.Set(marketing, "rollingGold", Rolling("Rolling_Gold", panel, marketing.onGoldClick));

        // The re-roll popup starts inactive. Both of its buttons call handlers on the same
        // Marketing instance.
        Transform reAds = Obj("PopupReAds", panel, false);
        Label("Text", reAds, "광고를 보고 한 번 더 돌릴까요?");
        Btn("ReRollingButton", reAds, marketing.onReRolling, "다시 돌리기");
        Btn("CancelButton", reAds, marketing.onReRollingCancel, "@local:Common_Close");
        SceneKit.Set(marketing, "popupReAds", reAds.gameObject);
        // This lock panel is created active, unlike the lock panels in the purchase and report
        // panels, which start inactive.
        SceneKit.Set(marketing, "lockPanel", Img("LockPanel", panel).gameObject);
    }

    /// <summary>
    /// Builds one RollingSet. The button, which carries a CanvasGroup, holds the main text label,
    /// and the slot is a MeshRenderer on a sibling "Slot" object. When useText is false,
    /// set.useText is null.
    /// </summary>
    private static Marketing.RollingSet Rolling(string name, Transform parent, UnityAction onClick, bool useText = true)
    {
        Transform root = Obj(name, parent);
        Marketing.RollingSet set = new Marketing.RollingSet();
        set.button = Btn("Button", root, onClick);
        set.button.gameObject.AddComponent<CanvasGroup>();
        set.text = Label("Text", set.button.transform);
        set.useText = useText ? Label("UseText", root) : null;
        set.slot = Obj("Slot", root).gameObject.AddComponent<MeshRenderer>();
        return set;
    }

    /// <summary>
    /// Builds the inactive reinforce panel: a scroll view holding eight ReinforceItem rows, plus
    /// Basic and Advance buttons.
    /// </summary>
    private static void BuildReinforce(Transform main)
    {
        Transform panel = Obj("ReinforcePanel", main, false);
        Reinforce reinforce = panel.gameObject.AddComponent<Reinforce>();
        Transform list = Obj("ListPannel", panel);
        Img("Image", list);
        ScrollRect scroll = Ui<ScrollRect>("ScrollView", list);
        Transform content = Obj("Content", Obj("Viewport", scroll.transform));
        // Obj added a RectTransform to Content, so GetComponent finds it and the scroll view gets
        // its content area.
        scroll.content = content.GetComponent<RectTransform>();

        // 순서(order) 0..7 = 카테고리 1..8
        List<ReinforceItem> items = new List<ReinforceItem>();
        // The list index i matches the object name ReinforceItem_(i+1), so items[0] is
        // ReinforceItem_1.
        for (int i = 0; i < 8; i++)
        {
            Transform root = Obj("ReinforceItem_" + (i + 1), content);
            ReinforceItem item = root.gameObject.AddComponent<ReinforceItem>();
            SceneKit.Set(item, "icon", Img("Icon", root));
            SceneKit.Set(item, "title", Label("Title", root));
            SceneKit.Set(item, "description", Label("Description", root));
            SceneKit.Set(item, "condition", Label("Condition", root));
            SceneKit.Set(item, "effect", Label("Effect", root));
            Button rewardButton = Btn("RewardButton", root);
            SceneKit.Set(item, "rewardIcon", Img("RewardIcon", rewardButton.transform));
            // An "atlas|sprite" path makes Sp load every sprite in "AtlasIMG/UpDownRoom_Atlas" and
            // keep the first one named "FameCoin". If none matches, null is stored.
            SceneKit.Set(item, "rewardIconIdea", Sp("AtlasIMG/UpDownRoom_Atlas|FameCoin"));
            SceneKit.Set(item, "rewardIconGold", Sp("AtlasIMG/UpDownRoom_Atlas|GoldCoin"));
            SceneKit.Set(item, "rewardButton", rewardButton);
            // A path without "|" is loaded directly with Resources.Load.
            SceneKit.Set(item, "rewardButtonOnImage", Sp("BusinessUI/RewardsButt"));
            SceneKit.Set(item, "rewardButtonOffImage", Sp("BusinessUI/NextRewardsButt"));
            SceneKit.Set(item, "reward", Label("Reward", rewardButton.transform));
            items.Add(item);
        }
        SceneKit.Set(reinforce, "itemScroll", scroll);
        SceneKit.Set(reinforce, "items", items);
        SceneKit.Set(reinforce, "basicButton", Btn("BasicButton", panel, null, "Basic"));
        SceneKit.Set(reinforce, "advanceButton", Btn("AdvanceButton", panel, null, "Advance"));
    }

    /// <summary>
    /// Builds the inactive shop panel. Purchase and InAppPurchaser sit on the same object, with an
    /// ad section, two gold products, two silver products and a restore button.
    /// </summary>
    private static void BuildPurchase(Transform main)
    {
        Transform panel = Obj("PurchasePanel", main, false);
        Purchase purchase = panel.gameObject.AddComponent<Purchase>();
        InAppPurchaser inAppPurchaser = panel.gameObject.AddComponent<InAppPurchaser>();
        Transform shop = Obj("Shop_Layout", Obj("ScrollRect_Layout", panel));

        Transform ad = Obj("ADPannelIMG", Obj("ADPanel", shop));
        Btn("ADPlayButton", ad, null, "광고 보기");
        // The waiting button starts hidden, so only the play button shows at first.
        Btn("ADWaitingButton", ad, null, "광고 대기").gameObject.SetActive(false);

        // 상품 순서(sequence) 1..2 금화, 1..2 은화
        List<GameObject> goldObjects = new List<GameObject>();
        // The gold entries are named Gold_1 and Gold_2. Only their root objects are stored for
        // Purchase; none of the child labels or buttons built below is assigned to a field here.
        for (int i = 1; i <= 2; i++)
        {
            Transform gold = Obj("Gold_" + i, shop);
            Transform products = Obj("ProductsIMG", gold);
            Label("Price_Text", products);
            Label("Text_Onetime", products);
            Label("Text", gold);
            Label("BuyText", Btn("BuyButton", gold).transform, "구매");
            // Each sold-out image starts hidden.
            Img("SoldOutIMG", gold).gameObject.SetActive(false);
            goldObjects.Add(gold.gameObject);
        }
        List<GameObject> silverObjects = new List<GameObject>();
        for (int i = 1; i <= 2; i++)
        {
            Transform silver = Obj("Silver_" + i, shop);
            // Text_PurchaseCost is created as a child of the Text_Purchases label.
            Label("Text_PurchaseCost", Label("Text_Purchases", silver).transform);
            Btn("BuyButt", silver, null, "구매");
            silverObjects.Add(silver.gameObject);
        }
        // The restore button calls restorePurchase on the InAppPurchaser added above.
        Btn("RestoreButton", shop, inAppPurchaser.restorePurchase, "구매 복원");

        SceneKit.Set(purchase, "goldObjects", goldObjects);
        SceneKit.Set(purchase, "silverObjects", silverObjects);
        // Passing active false here makes the lock panel start hidden.
        SceneKit.Set(purchase, "lockPanel", Img("LockPanel", panel, null, false).gameObject);
    }

    /// <summary>
    /// Builds the inactive office panel with three hire and list buttons and a report button, and
    /// hands it the ReportPanel built earlier.
    /// </summary>
    private static void BuildOffice(Transform main, GameObject reportPanel)
    {
        Transform panel = Obj("OfficePanel", main, false);
        Office office = panel.gameObject.AddComponent<Office>();
        Img("Secretary", panel);
        Label("GuideMent ", panel);
        Img("Image_Ballon", panel);

        Button partTimerList = Btn("PartTimerListButton", panel, null, "알바생 관리");
        // The list and gold-hire buttons get a CanvasGroup; the ad-hire button does not.
        partTimerList.gameObject.AddComponent<CanvasGroup>();
        Button goldHire = Btn("GoldHireButton", panel, null, "금화 고용");
        goldHire.gameObject.AddComponent<CanvasGroup>();
        Button adHire = Btn("AdHireButton", panel, null, "광고 고용");
        adHire.tag = "Tutorial_Hire";
        // AdPanel starts inactive under the ad-hire button. Its Text label becomes textAdCoolTime.
        Image adPanel = Img("AdPanel", adHire.transform, null, false);

        SceneKit.Set(office, "lockPanel", Img("LockPanel", panel).gameObject);
        SceneKit.Set(office, "buttonReport", Btn("ReportButton", panel, null, "보고서"));
        SceneKit.Set(office, "buttonPartTimerList", partTimerList);
        SceneKit.Set(office, "buttonPartTimerGoldHire", goldHire);
        SceneKit.Set(office, "buttonPartTimerAdHire", adHire);
        SceneKit.Set(office, "imageAdPanel", adPanel);
        SceneKit.Set(office, "textAdCoolTime", Label("Text", adPanel.transform));
        SceneKit.Set(office, "reportPanel", reportPanel);
    }

    /// <summary>
    /// Builds ReportPanel, inactive, with a "Report" child that holds Business, and returns the
    /// outer panel. The stats, popularity, reopen, stamp and lock fields are all filled by name.
    /// </summary>
    private static GameObject BuildReport(Transform main, GameObject openBonusPanel)
    {
        Transform panel = Obj("ReportPanel", main, false);
        Transform root = Obj("Report", panel);
        Business business = root.gameObject.AddComponent<Business>();

        Transform status = Obj("Status", root);
        foreach (string name in new[] { "silverIncomePerSeconds", "totalPowerProduction", "totalPowerConsume", "maximumBoughtRoomFloor",
            "totalGainedStarCount", "totalGainedSilverGradeCount", "totalGainedGoldGradeCount", "totalGainedPlatinumGradeCount" })
        {
            // Each label name is the field name with its first letter upper-cased. For example,
            // "silverIncomePerSeconds" creates a label named "SilverIncomePerSeconds" and sets the
            // field "silverIncomePerSeconds".
            SceneKit.Set(business, name, Label(char.ToUpper(name[0]) + name.Substring(1), status));
        }

        // Current and next popularity use the same layout, and both reward buttons call
        // business.onRewardClick.
        SceneKit.Set(business, "currentItem", Popularity("CurrentPopularity", root, business));
        SceneKit.Set(business, "nextItem", Popularity("NextPopularity", root, business));

        Transform reopen = Obj("Reopen", root);
        foreach (string name in new[] { "accumulateKnowhow", "reopenKnowhow", "reopenIdea", "silverIncomeBonusRate", "reopenConditionDescription" })
        {
            SceneKit.Set(business, name, Label(char.ToUpper(name[0]) + name.Substring(1), reopen));
        }
        SceneKit.Set(business, "reopenButton", Btn("ReopenButton", reopen, business.onReopenClick, "재오픈"));
        // The stamp Animator sits under StampPanel, which starts inactive.
        SceneKit.Set(business, "reopenStamp", Obj("Stamp", Obj("StampPanel", root, false)).gameObject.AddComponent<Animator>());
        SceneKit.Set(business, "lockPanel", Img("LockPanel", root, null, false).gameObject);
        // This is the same object that GameManager holds as openBonusPanel, so both components
        // share one panel.
        SceneKit.Set(business, "reopenBonusPanel", openBonusPanel);

        Btn("CloseButton", root, business.onCloseClick, "@local:Common_Close");
        return panel.gameObject;
    }

    /// <summary>
    /// Fills one PopularityItem. Btn placed an Image on the button object, so
    /// GetComponent&lt;Image&gt;() returns the button's own background image.
    /// </summary>
    private static Business.PopularityItem Popularity(string name, Transform parent, Business business)
    {
        Transform root = Obj(name, parent);
        Business.PopularityItem item = new Business.PopularityItem();
        item.step = Label("Step", root);
        item.expansionEnable = Img("ExpansionEnable", root).gameObject;
        item.name = Label("Name", root);
        item.needKnowhow = Label("NeedKnowhow", root);
        item.rewardButton = Btn("RewardButton", root, business.onRewardClick);
        item.rewardButtonImage = item.rewardButton.GetComponent<Image>();
        item.rewardButtonCoinImage = Img("Coin", item.rewardButton.transform);
        item.rewardValue = Label("Value", item.rewardButton.transform);
        return item;
    }

    /// <summary>
    /// Builds the inactive achievements popup with nine rows in a scroll view, a close button and a
    /// Play Games button.
    /// </summary>
    private static void BuildAchievements(Transform main)
    {
        Transform panel = Obj("AchievementsPopupPanel", main, false);
        Transform root = Obj("Achievements", panel);
        Achievements achievements = root.gameObject.AddComponent<Achievements>();
        Transform content = Obj("Content", Obj("Viewport", Ui<ScrollRect>("ScrollView", root).transform));

        // 업적 카테고리 1..9 (order 0..8)
        List<AchievementsItem> items = new List<AchievementsItem>();
        // The list index i matches AchievementsItem_(i+1).
        for (int i = 0; i < 9; i++)
        {
            Transform itemRoot = Obj("AchievementsItem_" + (i + 1), content);
            AchievementsItem item = itemRoot.gameObject.AddComponent<AchievementsItem>();
            SceneKit.Set(item, "title", Label("Title", itemRoot));
            SceneKit.Set(item, "description", Label("Description", itemRoot));
            Slider gauge = Ui<Slider>("Gauge", itemRoot);
            // The gauge slider runs up to 100.
            gauge.maxValue = 100;
            Button rewardButton = Btn("RewardButton", itemRoot);
            SceneKit.Set(item, "gaugeSlider", gauge);
            SceneKit.Set(item, "gauge", Label("Text", gauge.transform));
            SceneKit.Set(item, "rewardButton", rewardButton);
            // The reward button colours are plain white and gray values, not sprites.
            SceneKit.Set(item, "rewardButtonOnColor", Color.white);
            SceneKit.Set(item, "rewardButtonOffColor", Color.gray);
            SceneKit.Set(item, "reward", Label("Reward", rewardButton.transform));
            items.Add(item);
        }
        SceneKit.Set(achievements, "items", items);
        SceneKit.Set(achievements, "returnButton", Btn("ReturnButton", root, null, "@local:Common_Close"));
        // The lambda looks up the PlayGameServicesHelper singleton only when the button is
        // clicked.
        Btn("PlayGamesButton", root, () => GenericSingleton<PlayGameServicesHelper>.instance.showAchievement(), "Google Play");
    }

    /// <summary>
    /// Builds the inactive options popup and assigns its buttons, state images and sprites to
    /// Option.
    /// </summary>
    private static void BuildOption(Transform main)
    {
        Transform panel = Obj("OptionPopupPanel", main, false);
        Transform root = Obj("Option", panel);
        Option option = root.gameObject.AddComponent<Option>();

        Button bgm = Btn("BgmButton", root, null, "@local:Option_Bgm");
        Button effect = Btn("EffectButton", root, null, "@local:Option_Effect");
        // The label is "" rather than null, so Btn still creates the "Text" child. The
        // Find("Text") call below depends on that child; with null, Find would return null and
        // GetComponent would throw.
        Button quality = Btn("QualityButton", root, null, "");
        SceneKit.Set(option, "bgmEnableButton", bgm);
        SceneKit.Set(option, "bgmStateImage", Img("State", bgm.transform));
        // BGM and effect use the same On/Off sprite pair, loaded separately for each field.
        SceneKit.Set(option, "bgmOnImage", Sp("AtlasIMG/Other_Atlas|Sound_On"));
        SceneKit.Set(option, "bgmOffImage", Sp("AtlasIMG/Other_Atlas|Sound_Off"));
        SceneKit.Set(option, "effectEnableButton", effect);
        SceneKit.Set(option, "effectStateImage", Img("State", effect.transform));
        SceneKit.Set(option, "effectOnImage", Sp("AtlasIMG/Other_Atlas|Sound_On"));
        SceneKit.Set(option, "effectOffImage", Sp("AtlasIMG/Other_Atlas|Sound_Off"));
        SceneKit.Set(option, "reviewButton", Btn("ReviewButton", root, null, "@local:Option_Review"));
        SceneKit.Set(option, "qualityButton", quality);
        SceneKit.Set(option, "qualityText", quality.transform.Find("Text").GetComponent<Text>());
        SceneKit.Set(option, "returnButton", Btn("ReturnButton", root, null, "@local:Common_Close"));
        // The language buttons get empty Text children and no listeners.
        Btn("LanguageKorean_Btn", root, null, "");
        Btn("LanguageEnglish_Btn", root, null, "");
    }

    #endregion

    #region Popups and dialogs

    /// <summary>
    /// CommonPopupManager가 경로로 찾는 공용 팝업 (GameManager는 CommonPopup, EffectPanel, PT_Light를 찾음)
    /// </summary>
    private static GameObject BuildCommonPopup(Transform parent)
    {
        // The panel starts inactive. Every call creates a new panel, with its own
        // CommonPopupManager, under the given parent.
        Transform panel = Obj("CommonPopupPanel", parent, false);
        panel.gameObject.AddComponent<CommonPopupManager>();
        Transform contents = Obj("Contents", Obj("CommonPopup", panel));
        Label("Title", contents);
        Label("Message", contents);
        Img("frame", contents);
        Img("CharacterIMG", Img("EmptyBox", contents).transform);
        Label("Description", contents);
        Btn("Ok", contents, null, "@local:Common_OK");
        Btn("No", contents, null, "@local:Common_Cancel");
        Btn("Check", contents, null, "@local:Common_OK");
        // PT_Light and EffectPanel are created hidden.
        Img("PT_Light", contents, null, false);
        Img("EffectPanel", panel, null, false);
        return panel.gameObject;
    }

    /// <summary>
    /// Builds the DialogManager object, which is active, with its background, blind, intro
    /// animation, illustrated dialog, dot dialog and mode icons.
    /// </summary>
    private static void BuildDialog(Transform main, List<GameObject> openTags)
    {
        Transform root = Obj("DialogManager", main);
        root.gameObject.AddComponent<Image>(); // lockPanel
        DialogManager dialogManager = root.gameObject.AddComponent<DialogManager>();
        SceneKit.Set(dialogManager, "backgroundImage", Img("Background", root));
        SceneKit.Set(dialogManager, "blindImage", Img("Blind", root));

        // 인트로 끝 연출: 페이드 인이 끝나면 홈, 페이드 아웃이 끝나면 꺼짐
        Image intro = Img("IntroImage", root, null, false);
        Animator introAnimator = intro.gameObject.AddComponent<Animator>();
        // The fade-in and fade-out states each carry their own StateMachineBehaviour.
        introAnimator.AddState("IntroFadeIn", 2f, null, ScriptableObject.CreateInstance<IntroFadeInAnimation>());
        introAnimator.AddState("IntroFadeOut", 4f, null, ScriptableObject.CreateInstance<IntroFadeOutAnimation>());
        SceneKit.Set(dialogManager, "introImage", intro.gameObject);

        Transform illust = Obj("IllustDialog", root, false);
        // The character image dictionary starts empty and is filled with exactly three positions.
        DialogGameObject illustObject = new DialogGameObject { panel = illust.gameObject, characterImage = new CharacterPositionImageDictionary() };
        foreach (CharacterPosition position in new[] { CharacterPosition.Left, CharacterPosition.Center, CharacterPosition.Right })
        {
            // Object names come from the enum value's name, for example "Character_Left".
            illustObject.characterImage[position] = Img("Character_" + position, illust);
        }
        Transform speech = Obj("SpeechPanel", illust);
        illustObject.speechPanel = speech.gameObject;
        illustObject.speakerText = Label("Speaker", speech);
        illustObject.speechText = Label("Speech", speech);
        illustObject.previousButton = Btn("PreviousButton", illust, null, "이전");
        illustObject.nextButton = Btn("NextButton", illust, null, "다음");
        illustObject.completeButton = Btn("CompleteButton", illust, null, "완료");
        SceneKit.Set(dialogManager, "illustObject", illustObject);
        // The dot dialog sets only its panel; every other DialogGameObject field keeps its
        // default.
        SceneKit.Set(dialogManager, "dotObject", new DialogGameObject { panel = Obj("DotDialog", root, false).gameObject });

        SceneKit.Set(dialogManager, "manualIcon", Img("ManualIcon", root, null, false).gameObject);
        SceneKit.Set(dialogManager, "autoIcon", Img("AutoIcon", root, null, false).gameObject);
        SceneKit.Set(dialogManager, "openTags", openTags);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Sets four FlowText fields by name. Both the loading and main FlowText use this with the same
    /// keyword.
    /// </summary>
    private static void Flow(FlowText flow, Text text, string keyword)
    {
        SceneKit.Set(flow, "text", text);
        SceneKit.Set(flow, "keywordString", keyword);
        SceneKit.Set(flow, "movingPosition", new Vector2(100f, 0f));
        SceneKit.Set(flow, "blankCount", 10);
    }

    /// <summary>
    /// UI 오브젝트 (RectTransform을 가진 GameObject)
    /// </summary>
    private static Transform Obj(string name, Transform parent, bool active = true)
    {
        // SceneKit.Obj handles the parent and the active state, and a RectTransform is then added
        // so that the object can act as a UI element.
        GameObject go = SceneKit.Obj(name, parent, active);
        go.AddComponent<RectTransform>();
        return go.transform;
    }

    /// <summary>
    /// The component is added to the object Obj just made, whether that object is active or not.
    /// </summary>
    private static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// 텍스트 ("@local:키"면 LocalizedText가 언어에 맞게 채움)
    /// </summary>
    private static Text Label(string name, Transform parent, string text = "")
    {
        // The text is always assigned. Only a "@local:" prefix adds a LocalizedText, and its key
        // keeps the prefix, so "@local:Common_OK" is stored whole. The default "" adds none.
        Text label = Ui<Text>(name, parent);
        label.text = text;
        if (text.StartsWith("@local:"))
        {
            label.gameObject.AddComponent<LocalizedText>().key = text;
        }
        return label;
    }

    private static Image Img(string name, Transform parent, string sprite = null, bool active = true)
    {
        // With the default null sprite, Sp returns null and the image has no sprite.
        Image image = Ui<Image>(name, parent, active);
        image.sprite = Sp(sprite);
        return image;
    }

    /// <summary>
    /// 이미지 + 버튼 (+ 자식 "Text" 라벨)
    /// </summary>
    private static Button Btn(string name, Transform parent, UnityAction onClick = null, string label = null)
    {
        // The Button is added on the Image object and targets that Image. A null label creates no
        // child; "" creates an empty "Text" child.
        Image image = Img(name, parent);
        Button button = image.gameObject.AddComponent<Button>();
        button.targetGraphic = image;
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        if (label != null)
        {
            Label("Text", button.transform, label);
        }
        return button;
    }

    /// <summary>
    /// "폴더/이름" 또는 "아틀라스|스프라이트" 형식의 스프라이트 (없으면 null)
    /// </summary>
    private static Sprite Sp(string path)
    {
        // Null or empty paths return null before any resource lookup.
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        string[] items = path.Split('|');
        // Only items[0] and items[1] are used. "AtlasIMG/Other_Atlas|Sound_On" loads all sprites
        // under "AtlasIMG/Other_Atlas" and returns the first named "Sound_On", or null if there is
        // none.
        return items.Length == 1 ? Resources.Load<Sprite>(path) : Resources.LoadAll<Sprite>(items[0]).FirstOrDefault(s => s.name == items[1]);
    }

    #endregion
}

/// <summary>
/// 패널 애니메이터의 Opened 상태: isOpened가 켜져 있는 동안 패널 내용이 보이고, 꺼지면 닫힘
/// </summary>
public class PanelOpenedState : StateMachineBehaviour
{
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The state calls GetChild(0) on every update, so the animated object needs at least one
        // child. In the top bar, that child is the superBonus Text.
        animator.transform.GetChild(0).gameObject.SetActive(animator.GetBool("isOpened"));
    }
}
