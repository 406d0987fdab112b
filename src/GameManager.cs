/*
 * Acts as the scene-wide singleton that drives the game: on Start it applies one font to every
 * Text, creates the UserData, sets screen, audio and ads options, collects the Room and Plant
 * components under the menu panels, shows the splash canvas and launches two coroutines.
 * ShowScreen switches between three canvases and picks which popup panel and CommonPopupManager
 * the popup coroutine drives. The ShowCommonPopup overloads queue popups, and
 * onCommonPopupProcessing shows them one at a time, waiting until HideCommonPopup clears
 * commonPopupRunning. UpdateCoroutine runs once per frame: it handles Escape, tracks attendance
 * days and, on the main screen, offers idle income after a resume and expires timed bonus rates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GameManager : GenericSingleton<GameManager>
{
    [Header("Initial Setting")]
    public bool startWithAllDataClear = false;
    public bool turnOffTutorial = false;

    #region Screen vars

    /// <summary>
    /// Only one of these three canvases is active at a time: ShowScreen activates one and
    /// deactivates the other two.
    /// </summary>
    [Space(10f)]
    [Header("Set Each Canvas")]
    [SerializeField]
    private Canvas splash;

    [SerializeField]
    private Canvas loading;

    [SerializeField]
    private Canvas gameMain;

    #endregion Screen vars

    #region Value Updater vars

    [Space(10f)]
    [Header("Set Components")]
    public List<Text> goldTexts;
    public List<Text> silverTexts;
    public List<Text> freePowerTexts;
    public List<Text> ideaTexts;
    public List<Text> knowhowTexts;
    /// <summary>
    /// Its Animator gets isOpened set to false when the super bonus rate expires in GameMainUpdate.
    /// </summary>
    public GameObject openBonusPanel;

    /// <summary>
    /// Start applies this font to every Text returned by Resources.FindObjectsOfTypeAll, which also
    /// returns inactive objects, as long as the Text has a transform and a root.
    /// </summary>
    [Space(10f)]
    [SerializeField]
    private Font font;

    public GamePanelMenu gamePanelMenu;

    /// <summary>
    /// The loading screen uses loadingCommonPopupPanel and the main screen uses
    /// gameCommonPopupPanel; ShowScreen copies the matching one into commonPopupPanel and caches
    /// its CommonPopupManager.
    /// </summary>
    public GameObject loadingCommonPopupPanel;
    public GameObject gameCommonPopupPanel;

    /// <summary>
    /// Only the Loading and GameMain cases of ShowScreen set this panel; the popup coroutine and
    /// HideCommonPopup always act on whichever panel it holds at the time.
    /// </summary>
    [HideInInspector]
    public GameObject commonPopupPanel;

    /// <summary>
    /// ShowPartTimerSetting and HidePartTimerSetting check its activeSelf state, so neither acts
    /// twice in a row.
    /// </summary>
    public GameObject partTimerPanel;

    /// <summary>
    /// Start fills this list once with the Room components whose great-grandparent is a panel known
    /// to gamePanelMenu; each gets a WorkingPartTimer coroutine and is ticked in GameMainUpdate.
    /// </summary>
    [HideInInspector]
    public readonly List<Room> rooms = new List<Room>();

    /// <summary>
    /// Start fills this list with the same great-grandparent filter as rooms; GameMainUpdate ticks
    /// each entry.
    /// </summary>
    [HideInInspector]
    public readonly List<Plant> plants = new List<Plant>();

    #endregion Value Updater vars

    /// <summary>
    /// Start passes this id to Advertisement.Initialize on Android and the iOS id on iPhone; on any
    /// other platform no ads are initialized.
    /// </summary>
    [HideInInspector]
    public const string advertisementAndroidGameId = "YOUR_ANDROID_ADS_GAME_ID";

    [HideInInspector]
    public const string advertisementIosGameId = "YOUR_IOS_ADS_GAME_ID";

    [HideInInspector]
    public const string advertisementRewardedVideoId = "rewardedVideo";

    /// <summary>
    /// Stored in the private mode field; ShowScreen uses it to pick a canvas and UpdateCoroutine
    /// uses it to choose the per-frame update.
    /// </summary>
    public enum ScreenMode
    {
        Splash,
        Loading,
        GameMain
    }

    /// <summary>
    /// Created in Start; holds the silver income, room data, part-timer inventory, bonus rates and
    /// attendance values that this class reads and changes.
    /// </summary>
    public UserData userData { get; private set; }

    /// <summary>
    /// Set true on entering GameMain and false when the exit popup's OK is pressed; it gates Escape
    /// handling, attendance tracking and the idle-income check on resume.
    /// </summary>
    public bool gameMainFlag { get; private set; }

    /// <summary>
    /// Stores the mode first, so UpdateCoroutine dispatches to the matching update from its next
    /// pass, then shows one canvas and runs that screen's setup.
    /// </summary>
    public void ShowScreen(GameManager.ScreenMode mode)
    {
        this.mode = mode;
        switch (mode)
        {
            case GameManager.ScreenMode.Splash:
                SetCanvasVisible(splash, true);
                SetCanvasVisible(loading, false);
                SetCanvasVisible(gameMain, false);
                {
                    // The component is looked up by its type-name string and cast with as, so a
                    // missing or different component gives null and is logged.
                    SplashScreen splashScreen = splash.GetComponent("SplashScreen") as SplashScreen;
                    if (splashScreen == null)
                    {
                        Debug.LogError("splash screen is null!");
                    }
                    splashScreen.InitScreen();
                }
                break;
            case GameManager.ScreenMode.Loading:
                SetCanvasVisible(loading, true);
                SetCanvasVisible(splash, false);
                SetCanvasVisible(gameMain, false);

                // Popups shown from here on use the loading canvas's panel, including the next one
                // the processing coroutine picks up.
                commonPopupPanel = loadingCommonPopupPanel;
                commonPopupManager = commonPopupPanel.GetComponent<CommonPopupManager>();

                {
                    FakeLoadingBar fakeLoadingBar = loading.GetComponent("FakeLoadingBar") as FakeLoadingBar;
                    if (fakeLoadingBar == null)
                    {
                        Debug.LogError("loading screen is null!");
                    }
                    fakeLoadingBar.InitScreen();
                }
                break;
            case GameManager.ScreenMode.GameMain:
                SetCanvasVisible(gameMain, true);
                SetCanvasVisible(splash, false);
                SetCanvasVisible(loading, false);

                commonPopupPanel = gameCommonPopupPanel;
                commonPopupManager = commonPopupPanel.GetComponent<CommonPopupManager>();

                // Raised before the text setup and save, so the Escape handler and attendance
                // logic in UpdateCoroutine start acting from the next frame.
                gameMainFlag = true;
                // game main start!
                gameMain.GetComponent<FlowText>().InitText();

                if (GenericSingleton<GameManager>.instance.startWithAllDataClear == true)
                {
                    GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave);
                }

                GenericSingleton<BGMPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.bgmRoomFloor, true);

                break;
        }
    }

    /// <summary>
    /// Toggles the canvas's GameObject rather than the Canvas component, so every child object and
    /// script under it is switched on or off too.
    /// </summary>
    private void SetCanvasVisible(Canvas canvas, bool visible)
    {
        canvas.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Separate from the local variable of the same name in ShowPartTimerSetting; the inventory
    /// methods refresh it only when something has assigned this field.
    /// </summary>
    [HideInInspector]
    public PartTimerSetting partTimerSetting;

    /// <summary>
    /// One queued popup request. showImage decides whether the image or the description is written
    /// to the manager. In OkCancel mode the popup uses okCallback and cancelCallback; in Check mode
    /// it uses checkCallback. Any null callback is replaced by HideCommonPopup when the popup is
    /// shown.
    /// </summary>
    private struct CommonPopupData
    {
        public enum Mode
        {
            OkCancel,
            Check
        }

        public string title;
        public Sprite image;
        public bool showImage;
        public string description;
        public string message;
        public bool effectDropEnable;
        public bool effectShinyEnable;
        public Mode mode;
        public CommonPopupManager.OnOkClickCallback okCallback;
        public CommonPopupManager.OnCancelClickCallback cancelCallback;
        public CommonPopupManager.OnCheckClickCallback checkCallback;
    }

    /// <summary>
    /// Taken from the active popup panel in ShowScreen; every popup title, message, image, mode and
    /// callback is set through it.
    /// </summary>
    private CommonPopupManager commonPopupManager;

    /// <summary>
    /// Parsed from the saved lastPlayedTime string on resume; GameMainUpdate uses it to measure how
    /// long the app was away.
    /// </summary>
    [HideInInspector]
    public DateTime lastPlayedTime;

    /// <summary>
    /// isBreakingTime marks a pending idle-income popup and is set on a resume after at least 5
    /// minutes away. GameMainUpdate raises breakingTimeConfirm when it queues the popup, so it is
    /// queued only once. Both flags are cleared when the popup is accepted or when the income is
    /// zero.
    /// </summary>
    [HideInInspector]
    public bool isBreakingTime;
    private bool breakingTimeConfirm;

    //key For the inactive mode.
    private ScreenMode mode;

    /// <summary>
    /// Read once in Start from ConstantValueManager. The marketing value is multiplied by 60 to get
    /// seconds, so 30 gives 1800; the super bonus value is used as it is.
    /// </summary>
    private int marketingBonusRateDurationSeconds;
    private int superBonusRateDurationSeconds;

    public const bool testMode = false;

    /// <summary>
    /// Requests wait here in arrival order. The head stays queued while it is shown and is dequeued
    /// only after it is dismissed, so a count above zero means a popup is showing or about to show.
    /// </summary>
    private Queue<CommonPopupData> commonPopupQueue;

    /// <summary>
    /// True from when a popup is fully set up until HideCommonPopup clears it. The processing
    /// coroutine waits on it, and Quit forwards Escape to the popup's buttons only while it is
    /// true.
    /// </summary>
    private bool commonPopupRunning;
    private CommonPopupData currentCommonPopupData;

    /// <summary>
    /// The object ShowPartTimerSetting hides while the part-timer panel is open;
    /// HidePartTimerSetting reactivates it when the panel closes.
    /// </summary>
    private GameObject turnbackObj;

    /// <summary>
    /// True while the exit confirmation is open; a second Quit call with it set closes the popup
    /// instead of opening another.
    /// </summary>
    private bool exitEnable;

    /// <summary>
    /// Records a pause, so only a resume that follows a recorded pause runs the away-time check.
    /// </summary>
    private bool isPausing;

    /// <summary>
    /// Shows queued popups one at a time for the manager's lifetime. Each pass peeks the head,
    /// fills the manager, wires the callbacks, optionally plays effects, then waits for dismissal
    /// before dequeuing. The loop ends only if the queue reference becomes null.
    /// </summary>
    private IEnumerator onCommonPopupProcessing()
    {
        while (commonPopupQueue != null)
        {
            yield return new WaitWhile(() => commonPopupQueue.Count == 0);

            // Peek, not Dequeue, so ShowCommonPopup calls made while this popup is up line up
            // behind it, and Quit sees a nonzero count.
            currentCommonPopupData = commonPopupQueue.Peek();

            commonPopupPanel.SetActive(true);

            commonPopupManager.Title = currentCommonPopupData.title;
            commonPopupManager.Message = currentCommonPopupData.message;

            // Only one of image and description is written for each popup; this code leaves the
            // other field as it was.
            if (currentCommonPopupData.showImage)
            {
                commonPopupManager.Image = currentCommonPopupData.image;
            }
            else
            {
                commonPopupManager.Description = currentCommonPopupData.description;
            }

            // Callbacks from the previous popup are removed first, so each button triggers only
            // this popup's handler. A missing handler defaults to HideCommonPopup, which ends the
            // wait below.
            commonPopupManager.RemoveAllCallback();
            switch (currentCommonPopupData.mode)
            {
                case CommonPopupData.Mode.OkCancel:
                    commonPopupManager.Mode = CommonPopupManager.CommonPopupMode.OkCancel;
                    if (currentCommonPopupData.okCallback != null)
                    {
                        commonPopupManager.AddOkCallback(currentCommonPopupData.okCallback);
                    }
                    else
                    {
                        commonPopupManager.AddOkCallback(HideCommonPopup);
                    }
                    if (currentCommonPopupData.cancelCallback != null)
                    {
                        commonPopupManager.AddCancelCallback(currentCommonPopupData.cancelCallback);
                    }
                    else
                    {
                        commonPopupManager.AddCancelCallback(HideCommonPopup);
                    }
                    break;
                case CommonPopupData.Mode.Check:
                    commonPopupManager.Mode = CommonPopupManager.CommonPopupMode.Check;
                    if (currentCommonPopupData.checkCallback != null)
                    {
                        commonPopupManager.AddCheckCallback(currentCommonPopupData.checkCallback);
                    }
                    else
                    {
                        commonPopupManager.AddCheckCallback(HideCommonPopup);
                    }
                    break;
            }

            // While effects play, the manager mode is None; afterwards it is set back to the
            // popup's own mode. With both effects the steps are: hide the popup and show
            // EffectPanel, wait 1.8 s, show the popup and PT_Light, wait 0.5 s, hide EffectPanel,
            // wait 0.5 s, which is 2.8 s in all. Drop alone takes 2.3 s and shiny alone 1.0 s.
            if (currentCommonPopupData.effectDropEnable || currentCommonPopupData.effectShinyEnable)
            {
                commonPopupManager.Mode = CommonPopupManager.CommonPopupMode.None;
                if (currentCommonPopupData.effectDropEnable)
                {
                    // Child objects are found by path under the active popup panel; PT_Light stays
                    // on until HideCommonPopup turns it off.
                    GenericSingleton<GameManager>.instance.commonPopupPanel.transform.Find("CommonPopup").gameObject.SetActive(false);
                    GenericSingleton<GameManager>.instance.commonPopupPanel.transform.Find("EffectPanel").gameObject.SetActive(true);
                    yield return new WaitForSeconds(1.8f);
                    GenericSingleton<GameManager>.instance.commonPopupPanel.transform.Find("CommonPopup").gameObject.SetActive(true);
                }
                if (currentCommonPopupData.effectShinyEnable)
                {
                    GenericSingleton<GameManager>.instance.commonPopupPanel.transform.Find("CommonPopup/Contents/PT_Light").gameObject.SetActive(true);
                    yield return new WaitForSeconds(0.5f);
                }
                if (currentCommonPopupData.effectDropEnable)
                {
                    GenericSingleton<GameManager>.instance.commonPopupPanel.transform.Find("EffectPanel").gameObject.SetActive(false);
                }

                yield return new WaitForSeconds(0.5f);

                switch (currentCommonPopupData.mode)
                {
                    case CommonPopupData.Mode.OkCancel:
                        commonPopupManager.Mode = CommonPopupManager.CommonPopupMode.OkCancel;
                        break;
                    case CommonPopupData.Mode.Check:
                        commonPopupManager.Mode = CommonPopupManager.CommonPopupMode.Check;
                        break;
                }
            }

            // Set only after setup and effects are done, so Quit ignores Escape while the effects
            // are still playing.
            commonPopupRunning = true;

            yield return new WaitWhile(() => commonPopupRunning == true);

            // Removes the popup that was just dismissed; if nothing else is queued, the loop then
            // waits again.
            commonPopupQueue.Dequeue();
        }
    }

    /// <summary>
    /// Queues an image popup with OK and Cancel buttons. Nothing appears until the processing
    /// coroutine reaches it, and a null callback falls back to HideCommonPopup.
    /// </summary>
    public void ShowCommonPopup(string title, string message, Sprite image, bool effectDrop, bool effectShiny, CommonPopupManager.OnOkClickCallback okCallback, CommonPopupManager.OnCancelClickCallback cancelCallback = null)
    {
        commonPopupQueue.Enqueue(new CommonPopupData() {
            title = title,
            message = message,
            showImage = true,
            image = image,
            effectDropEnable = effectDrop,
            effectShinyEnable = effectShiny,
            mode = CommonPopupData.Mode.OkCancel,
            okCallback = okCallback,
            cancelCallback = cancelCallback
        });
    }

    /// <summary>
    /// Queues an image popup with a single check button. Called with only a title, message and
    /// sprite, it shows without effects and closes when checked.
    /// </summary>
    public void ShowCommonPopup(string title, string message, Sprite image, bool effectDrop = false, bool effectShiny = false, CommonPopupManager.OnCheckClickCallback checkCallback = null)
    {
        commonPopupQueue.Enqueue(new CommonPopupData() {
            title = title,
            message = message,
            showImage = true,
            image = image,
            effectDropEnable = effectDrop,
            effectShinyEnable = effectShiny,
            mode = CommonPopupData.Mode.Check,
            checkCallback = checkCallback
        });
    }

    /// <summary>
    /// The text variants show the description string in place of an image; this one has OK and
    /// Cancel, and the next one has a single check button.
    /// </summary>
    public void ShowCommonPopup(string title, string message, string description, bool effectDrop, bool effectShiny, CommonPopupManager.OnOkClickCallback okCallback = null, CommonPopupManager.OnCancelClickCallback cancelCallback = null)
    {
        commonPopupQueue.Enqueue(new CommonPopupData() {
            title = title,
            message = message,
            showImage = false,
            description = description,
            effectDropEnable = effectDrop,
            effectShinyEnable = effectShiny,
            mode = CommonPopupData.Mode.OkCancel,
            okCallback = okCallback,
            cancelCallback = cancelCallback
        });
    }

    public void ShowCommonPopup(string title, string message, string description, bool effectDrop, bool effectShiny, CommonPopupManager.OnCheckClickCallback checkCallback = null)
    {
        commonPopupQueue.Enqueue(new CommonPopupData() {
            title = title,
            message = message,
            showImage = false,
            description = description,
            effectDropEnable = effectDrop,
            effectShinyEnable = effectShiny,
            mode = CommonPopupData.Mode.Check,
            checkCallback = checkCallback
        });
    }

    /// <summary>
    /// Closes the current popup and releases the processing coroutine by clearing
    /// commonPopupRunning. It returns early if the panel is already inactive, so the click sound
    /// and the clearing happen once. A custom callback that does not call this leaves the queue
    /// blocked.
    /// </summary>
    public void HideCommonPopup()
    {
        if (!commonPopupPanel.activeSelf)
        {
            return;
        }

        // Turns off the shiny light, so the next popup starts without it.
        commonPopupPanel.transform.Find("CommonPopup/Contents/PT_Light").gameObject.SetActive(false);

        commonPopupPanel.SetActive(false);
        commonPopupManager.Title = string.Empty;
        commonPopupManager.Message = string.Empty;
        commonPopupManager.Image = null;
        commonPopupRunning = false;

        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
    }

    /// <summary>
    /// Opens the part-timer panel for a room and hides turnbackObj while it is open. It does
    /// nothing if the panel is already open or has no PartTimerSetting child. The room data is
    /// handed over before the two load calls.
    /// </summary>
    public void ShowPartTimerSetting(GameObject turnbackObj, RoomData currentRoomData)
    {
        if (!partTimerPanel.activeSelf)
        {
            // This local shadows the public partTimerSetting field, which this method leaves
            // unchanged.
            PartTimerSetting partTimerSetting = partTimerPanel.GetComponentInChildren<PartTimerSetting>();

            if (partTimerSetting == null)
            {
                return;
            }

            this.turnbackObj = turnbackObj;

            partTimerPanel.SetActive(true);

            if (this.turnbackObj != null)
            {
                this.turnbackObj.SetActive(false);
            }

            partTimerSetting.SetCurrentRoomData(currentRoomData);
            partTimerSetting.LoadFromCurrentRoomData();
            partTimerSetting.LoadPartTimerInventory();
        }
    }

    /// <summary>
    /// Closes the panel, then reactivates turnbackObj and forgets it; nothing happens when the
    /// panel is already hidden.
    /// </summary>
    public void HidePartTimerSetting()
    {
        if (partTimerPanel.activeSelf)
        {
            partTimerPanel.SetActive(false);

            if (turnbackObj != null)
            {
                turnbackObj.SetActive(true);
                turnbackObj = null;
            }
        }
    }

    /// <summary>
    /// Ignores null; otherwise adds the part-timer to the user's inventory and reloads the settings
    /// view if the partTimerSetting field is assigned.
    /// </summary>
    public void AddPartTimerToInventory(PartTimerData newData)
    {
        if (newData == null)
        {
            return;
        }

        userData.AddPartTimer(newData);

        if (partTimerSetting != null)
        {
            partTimerSetting.LoadFromCurrentRoomData();
            partTimerSetting.LoadPartTimerInventory();
        }
    }

    /// <summary>
    /// When the part-timer's floor is above zero it is first removed from that room's data, then
    /// from the inventory. isFired is passed on to UserData, and a floor of zero or below skips the
    /// room lookup.
    /// </summary>
    public void RemovePartTimerFromInventory(PartTimerData removeData, bool isFired)
    {
        if (removeData == null)
        {
            return;
        }

        int floor = removeData.floor;
        if (floor > 0)
        {
            userData.GetRoomData(floor).RemovePartTimer(removeData);
        }

        userData.RemovePartTimer(removeData, isFired);

        if (partTimerSetting != null)
        {
            partTimerSetting.LoadFromCurrentRoomData();
            partTimerSetting.LoadPartTimerInventory();
        }
    }

    /// <summary>
    /// Set true in Start after the bonus durations are read and before the update coroutine starts.
    /// </summary>
    public bool IsInit { get; private set; }

    /// <summary>
    /// Builds state in this order: fonts, userData, screen and audio settings, ads, room and plant
    /// lists, part-timer coroutines, splash screen, bonus durations, then the update and popup
    /// coroutines.
    /// </summary>
    private void Start()
    {
        Text[] texts = Resources.FindObjectsOfTypeAll<Text>();
        for (int i = 0; i < texts.Length; i++)
        {
            var tx = texts[i];
            if (tx != null && tx.transform != null && tx.transform.root != null)
            {
                tx.font = font;
            }
        }

        userData = new UserData();

        // Requests 1080x1920 full screen, keeps the device from sleeping and targets 60 frames per
        // second.
        Screen.SetResolution(1080, 1920, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;

        GenericSingleton<BGMPlayer>.instance.Volume = GenericSingleton<GameSetting>.instance.bgmVolume;
        GenericSingleton<EffectPlayer>.instance.Volume = GenericSingleton<GameSetting>.instance.effectVolume;

        if (Application.platform == RuntimePlatform.Android)
        {
            UnityEngine.Advertisements.Advertisement.Initialize(advertisementAndroidGameId);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            UnityEngine.Advertisements.Advertisement.Initialize(advertisementIosGameId);
        }

        // Keeps only rooms whose great-grandparent is a panel registered with gamePanelMenu. The
        // three parent checks skip objects with fewer than three ancestors, which
        // FindObjectsOfTypeAll can also return.
        Room[] rooms = Resources.FindObjectsOfTypeAll<Room>();
        foreach (var room in rooms)
        {
            if (room.gameObject.transform.parent == null)
            {
                continue;
            }

            if (room.gameObject.transform.parent.parent == null)
            {
                continue;
            }

            if (room.gameObject.transform.parent.parent.parent == null)
            {
                continue;
            }

            if (gamePanelMenu.HasPanel(room.gameObject.transform.parent.parent.parent.gameObject))
            {
                this.rooms.Add(room);
            }
        }

        // Plants are kept by the same great-grandparent rule as rooms.
        Plant[] plants = Resources.FindObjectsOfTypeAll<Plant>();
        foreach (var plant in plants)
        {
            if (plant.gameObject.transform.parent == null)
            {
                continue;
            }

            if (plant.gameObject.transform.parent.parent == null)
            {
                continue;
            }

            if (plant.gameObject.transform.parent.parent.parent == null)
            {
                continue;
            }

            if (gamePanelMenu.HasPanel(plant.gameObject.transform.parent.parent.parent.gameObject))
            {
                this.plants.Add(plant);
            }
        }

        foreach (Room r in this.rooms)
        {
            StartCoroutine(r.WorkingPartTimer());
        }
        ShowScreen(GameManager.ScreenMode.Splash);

        marketingBonusRateDurationSeconds = 60 * (int)GenericSingleton<ConstantValueManager>.instance["마케팅 적용 시간(분)"];
        superBonusRateDurationSeconds = (int)GenericSingleton<ConstantValueManager>.instance["오픈빨 적용 시간(초)"];
        IsInit = true;

        StartCoroutine(UpdateCoroutine());

        commonPopupQueue = new Queue<CommonPopupData>();
        StartCoroutine(onCommonPopupProcessing());
    }

    private void Update()
    {
        // 이부분에 비해 프레임 업데이트는 중요하지 않으므로 일부러 이쪽에 넣어주지 않고, UpdateCoroutine에 넣음.
    }

    /// <summary>
    /// Runs in place of Update; because it yields first, the body starts running on the frame after
    /// Start.
    /// </summary>
    private IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            yield return null;

            // Escape reaches Quit only on the main screen and only when no dialog is playing.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (gameMainFlag && GenericSingleton<DialogManager>.instance.playingDialogs.Count == 0)
                {
                    Quit();
                }
            }

            if (gameMainFlag == true)
            {
                // The days elapsed since DateTime.MinValue serve as a day number. A later day adds
                // one attendance, and an earlier day, such as after the clock moved back, resets
                // the count to 1. The same day changes nothing.
                int today = (GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - DateTime.MinValue).Days;
                if (userData.lastAttendanceDate < today)
                {
                    userData.SetLastAttendanceDate(today);
                    userData.AddCumulativeAttendanceCount(1);
                }
                else if (userData.lastAttendanceDate > today)
                {
                    userData.SetLastAttendanceDate(today);
                    userData.SetCumulativeAttendanceCount(1);
                }
            }

            switch (mode)
            {
                case GameManager.ScreenMode.Splash:
                    SplashUpdate();
                    break;
                case GameManager.ScreenMode.Loading:
                    LoadingUpdate();
                    break;
                case GameManager.ScreenMode.GameMain:
                    GameMainUpdate();
                    break;
            }
        }
    }


    #region Inactive Mode

    private void SplashUpdate()
    {
    }

    private void LoadingUpdate()
    {
    }

    /// <summary>
    /// Each frame on the main screen: queue the idle-income popup if a resume flagged it, tick
    /// every room and plant, expire timed bonus rates and keep DialogManager active.
    /// </summary>
    private void GameMainUpdate()
    {
        // 잠시 나갔다가 다시 들어왔을 때 경고창
        if (isBreakingTime && !breakingTimeConfirm)
        {
            // Raised before queuing, so this block queues the popup once and not on every frame
            // while it waits.
            breakingTimeConfirm = true;

            string message_Closed_Title = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Closed_Title");
            string message_Closed_Description = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Closed_Description");

            TimeSpan ts = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - lastPlayedTime;
            string totalTime = string.Empty;

            // Builds the away-time text from whole total hours plus a suffix, then the minutes
            // component plus a suffix. For example, 2 h 5 min gives 2 and 5, and exactly 60 min
            // gives 1 and 0. Under one minute the text stays empty.
            if (ts.TotalHours >= 1)
            {
                totalTime = (int)ts.TotalHours + "시간 ";
            }

            if (ts.TotalMinutes >= 1)
            {
                totalTime += ts.Minutes + "분";
            }

            string message_Closed_Time = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Closed_Time");
            message_Closed_Time = string.Format(message_Closed_Time, totalTime);

            // Income is capped at one day away; 30 hours counts as 86400 seconds.
            TimeSpan adjustTimeSpan = ts;
            if (ts > TimeSpan.FromDays(1))
            {
                adjustTimeSpan = TimeSpan.FromDays(1);
            }

            // The rate is a percentage: 10 plus the reinforcement bonus, scaled by 0.01. With 50
            // silver per second, a bonus of 5 and 2 hours away: 50 × 0.15 × 7200 = 54000 silver.
            float breakingSilverIncomeRate = 10.0f;
            breakingSilverIncomeRate += GenericSingleton<GameManager>.instance.userData.reinforceAdvanceBreakIncomeRateIncreaseBonusRate;
            MassiveNumber.BigInteger breakingSilverIncome = (MassiveNumber.BigInteger)((MassiveNumber.BigDecimal)GenericSingleton<GameManager>.instance.userData.GetTotalSilverIncomePerSeconds() * (MassiveNumber.BigDecimal)(breakingSilverIncomeRate * 0.01f) * (int)adjustTimeSpan.TotalSeconds);

            string message_Closed_Income = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Closed_Income");
            // The income is formatted with the GameSetting number symbols, and the unscaled rate
            // is passed as the second format argument.
            message_Closed_Income = string.Format(message_Closed_Income, breakingSilverIncome.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount), breakingSilverIncomeRate);


            // Zero income skips the popup; the flags are cleared and periodic saving, which was
            // stopped when the away time was detected, restarts.
            if (breakingSilverIncome > 0)
            {
                ShowCommonPopup(
                    message_Closed_Title,
                    message_Closed_Description,
                    message_Closed_Time + "\n\n" + message_Closed_Income,
                    false,
                    false,
                    // ok
                    () =>
                    {
                        // OK grants the silver, restarts periodic saving with interval 30, saves
                        // once, clears both flags and closes the popup.
                        GenericSingleton<GameManager>.instance.userData.AddTotalSilver(breakingSilverIncome);

                        GenericSingleton<CloudPlayerPrefs>.instance.StartThreadSavingPeriodly("play", 30.0f);
                        GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave);

                        isBreakingTime = false;
                        breakingTimeConfirm = false;

                        HideCommonPopup();
                    },
                    // cancel
                    () =>
                    {
                        // Cancel plays the click sound, starts a FirebaseHelper sign-out and quits
                        // the application without granting the income.
                        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
                        StartCoroutine(GenericSingleton<FirebaseHelper>.instance.SignOut());
                        Application.Quit();
                    }
                );
            }
            else
            {
                isBreakingTime = false;
                breakingTimeConfirm = false;

                GenericSingleton<CloudPlayerPrefs>.instance.StartThreadSavingPeriodly("play", 30.0f);
            }
        }

        // Rooms and plants advance only here, so they stop updating whenever the screen is not
        // GameMain.
        foreach (var room in rooms)
        {
            room.UpdateFrame();
        }

        foreach (var plant in plants)
        {
            plant.UpdateFrame();
        }

        #region marketing, superAds Duration time

        {
            // Each marketing rate above 1 is a running bonus; once its start time is at least
            // marketingBonusRateDurationSeconds old, it is reset to 1. With 1800 seconds, a bonus
            // started at time T ends on the first frame at or after T plus 1800 s.
            bool marketingBonusExpired = false;

            // 마케팅 시간체크
            if (GenericSingleton<GameManager>.instance.userData.marketingAdsBonusRate > 1.0f)
            {
                TimeSpan ts = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - GenericSingleton<GameManager>.instance.userData.marketingAdsTime;

                // 적용 기간만큼 지났으면 보너스 제거
                if (ts.TotalSeconds >= marketingBonusRateDurationSeconds)
                {
                    GenericSingleton<GameManager>.instance.userData.SetMarketingAdsBonusRate(1.0f);
                    marketingBonusExpired = true;
                }
            }

            if (GenericSingleton<GameManager>.instance.userData.marketingIdeaBonusRate > 1.0f)
            {
                TimeSpan ts = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - GenericSingleton<GameManager>.instance.userData.marketingIdeaTime;

                // 적용 기간만큼 지났으면 보너스 제거
                if (ts.TotalSeconds >= marketingBonusRateDurationSeconds)
                {
                    GenericSingleton<GameManager>.instance.userData.SetMarketingIdeaBonusRate(1.0f);
                    marketingBonusExpired = true;
                }
            }

            if (GenericSingleton<GameManager>.instance.userData.marketingGoldBonusRate > 1.0f)
            {
                TimeSpan ts = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - GenericSingleton<GameManager>.instance.userData.marketingGoldTime;

                // 적용 기간만큼 지났으면 보너스 제거
                if (ts.TotalSeconds >= marketingBonusRateDurationSeconds)
                {
                    GenericSingleton<GameManager>.instance.userData.SetMarketingGoldBonusRate(1.0f);
                    marketingBonusExpired = true;
                }
            }

            bool superBonusExpired = false;
            // The super bonus uses its own duration and, when it expires, also sets the bonus
            // panel's animator flag to closed.
            if (GenericSingleton<GameManager>.instance.userData.superBonusRate > 1.0f)
            {
                TimeSpan ts = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - GenericSingleton<GameManager>.instance.userData.superBonusTime;

                // 적용 기간만큼 지났으면 보너스 제거
                if (ts.TotalSeconds >= superBonusRateDurationSeconds)
                {
                    GenericSingleton<GameManager>.instance.userData.SetSuperBonusRate(1.0f);

                    openBonusPanel.GetComponent<Animator>().SetBool("isOpened", false);
                    superBonusExpired = true;
                }
            }

            // 마케팅 Ads or Idea or Gold 가 만료되면?!?!?!
            if(marketingBonusExpired || superBonusExpired)
            {
                // 갱신해줘야 하더라 요놈들
                foreach(var r in rooms)
                {
                    // Each room is upgraded to its own current level to refresh its values after
                    // any rate expires, and then its info panel is redrawn.
                    r.GetRoomData().Upgrade(r.GetRoomData().level);
                    r.UpdateInfoPanel();
                }
            }

            // On the main screen, DialogManager's object is reactivated on any frame it is found
            // inactive.
            if (!GenericSingleton<DialogManager>.instance.gameObject.activeSelf)
            {
                GenericSingleton<DialogManager>.instance.gameObject.SetActive(true);
            }
        }

        #endregion marketing, superAds Duration time
    }

    #endregion Inactive Mode

    /// <summary>
    /// Handles Escape. With a popup queued, Escape presses Cancel or Check on it if it is fully
    /// shown and is otherwise ignored. Without one, it opens the exit confirmation, or closes it
    /// when exitEnable is already set.
    /// </summary>
    public void Quit()
    {
        if (exitEnable == false)
        {
            // Pending popups come first; the exit confirmation is never queued on top of them.
            if (commonPopupQueue.Count > 0)
            {
                if (commonPopupRunning == true)
                {
                    switch (currentCommonPopupData.mode)
                    {
                        case CommonPopupData.Mode.OkCancel:
                            commonPopupManager.OnCancelClick();
                            break;
                        case CommonPopupData.Mode.Check:
                            commonPopupManager.OnCheckClick();
                            break;
                    }
                }

                return;
            }

            GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
            // Set before queuing, so the next Quit call takes the else branch and closes the
            // confirmation.
            exitEnable = true;

            string message_Back_Title = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Back_Title");
            Sprite message_Back_Description_Image = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Options");
            string message_Back_Description = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Back_Description");

            ShowCommonPopup(
                message_Back_Title,
                message_Back_Description,
                message_Back_Description_Image,
                false,
                false,
                () =>
                {
                    // OK stops periodic saving, lowers gameMainFlag, which stops Escape handling
                    // and attendance tracking, and saves the play data once.
                    GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

                    GenericSingleton<CloudPlayerPrefs>.instance.StopThreadSavingPeriodly();

                    gameMainFlag = false;
                    GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave);
                },
                () =>
                {
                    // Cancel clears exitEnable, so Escape can open the confirmation again.
                    exitEnable = false;

                    HideCommonPopup();
                }
            );
        }
        else
        {
            exitEnable = false;

            HideCommonPopup();
        }
    }

    /// <summary>
    /// Unity calls this with true when the app is paused and false when it resumes. The away check
    /// runs only on a resume that follows a recorded pause, and only on the main screen.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (isPausing == false)
            {
                isPausing = true;
            }
        }
        else
        {
            if (isPausing == true)
            {
                isPausing = false;
                if (gameMainFlag == true)
                {
                    // Falls back to the current server time's string when nothing is saved, which
                    // makes the gap zero. DateTime.Parse reads the string with the current
                    // culture.
                    GenericSingleton<GameManager>.instance.lastPlayedTime = DateTime.Parse(CloudPlayerPrefs.GetString("play", "lastPlayedTime", GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime.ToString()));
                    DateTime now = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;

                    // 앱을 나갔다가 돌아왔을 때, 앱이 닫혀있던 시간이 5분 이상일 경우 방치돈 획득을 알려주는 창을 띄웁니다.
                    if ((now - GenericSingleton<GameManager>.instance.lastPlayedTime).TotalMinutes >= 5 && breakingTimeConfirm == false)
                    {
                        // Lets GameMainUpdate queue the idle-income popup on its next frame;
                        // periodic saving stays stopped until that popup is handled.
                        GenericSingleton<GameManager>.instance.isBreakingTime = true;

                        // 잠시 나갔다 들어올때만 플래그 초기화하고, 처음 시작할 때는 다른 방식으로 초기화해줌
                        GenericSingleton<GameManager>.instance.breakingTimeConfirm = false;

                        GenericSingleton<CloudPlayerPrefs>.instance.StopThreadSavingPeriodly();
                    }
                    else
                    {
                        // Cleared when the gap is under 5 minutes or an idle-income popup is
                        // already queued.
                        GenericSingleton<GameManager>.instance.isBreakingTime = false;
                    }
                }
            }
        }
    }

    private void OnApplicationQuit()
    {
    }
}
