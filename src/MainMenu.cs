/*
 * Drives the bottom tab bar. Start fills tables keyed by EMainMenu with each tab's music clip,
 * panel and highlight image, wires every button, and resets the shared bulk amount to 1. So Start
 * must run before any click or SelectMenu call. Each tab handler plays a click sound and does
 * nothing more if that tab is already open. Otherwise it calls SelectMenu, which swaps the music
 * and shows only the matching panel and highlight, and then it passes the button's tag to the
 * dialog manager. The bulk button cycles the bulk amount in GameSetting and has every room and
 * plant redraw its button text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public enum EMainMenu
    {
        Marketing,
        Reinforce,
        Home,
        Purchase,
        Office,
    }


    /// <summary>
    /// Holds the five tab buttons followed by the bulk button, so AllButtonEnabled switches all six
    /// together.
    /// </summary>
    private List<Button> buttons = null;
    private Dictionary<EMainMenu, GameObject> panels = null;
    private Dictionary<EMainMenu, Image> buttonEnableImages = null;
    public EMainMenu mode { get; private set; }

    /// <summary>
    /// Filled once in Start, but the Home entry is overwritten in SelectMenu with whatever track
    /// was playing when the player left Home.
    /// </summary>
    public Dictionary<EMainMenu, AudioClip> clips { get; private set; }

    void Start()
    {
        clips = new Dictionary<EMainMenu, AudioClip>();
        clips.Add(EMainMenu.Marketing, GenericSingleton<GameSetting>.instance.bgmMarketing);
        clips.Add(EMainMenu.Reinforce, GenericSingleton<GameSetting>.instance.bgmReinforce);
        clips.Add(EMainMenu.Home, GenericSingleton<GameSetting>.instance.bgmRoomFloor);
        clips.Add(EMainMenu.Purchase, GenericSingleton<GameSetting>.instance.bgmPurchase);
        clips.Add(EMainMenu.Office, GenericSingleton<GameSetting>.instance.bgmOffice);

        panels = new Dictionary<EMainMenu, GameObject>();
        // The marketing panel is searched from the scene root rather than under this object, so it
        // may sit outside this menu's hierarchy.
        panels.Add(EMainMenu.Marketing, transform.root.Find("MarketingPanel").gameObject);
        panels.Add(EMainMenu.Reinforce, transform.Find("ReinforcePanel").gameObject);
        panels.Add(EMainMenu.Home, transform.Find("GamePanel").gameObject);
        panels.Add(EMainMenu.Purchase, transform.Find("PurchasePanel").gameObject);
        panels.Add(EMainMenu.Office, transform.Find("OfficePanel").gameObject);

        buttons = new List<Button>();
        buttons.Add(transform.Find("C_LowUIBar/Butt_Layout/Butt_Marketing").GetComponent<Button>());
        buttons.Add(transform.Find("C_LowUIBar/Butt_Layout/Butt_Research").GetComponent<Button>());
        buttons.Add(transform.Find("C_LowUIBar/Butt_Layout/Butt_Home").GetComponent<Button>());
        buttons.Add(transform.Find("C_LowUIBar/Butt_Layout/Butt_Purchase").GetComponent<Button>());
        buttons.Add(transform.Find("C_LowUIBar/Butt_Layout/Butt_Office").GetComponent<Button>());
        buttons.Add(transform.Find("C_LowUIBar/Butt_Layout/Butt_BulkPurchase").GetComponent<Button>());

        buttonEnableImages = new Dictionary<EMainMenu, Image>();
        buttonEnableImages.Add(EMainMenu.Marketing, transform.Find("C_LowUIBar/Butt_Layout/Butt_Marketing/Push").GetComponent<Image>());
        buttonEnableImages.Add(EMainMenu.Reinforce, transform.Find("C_LowUIBar/Butt_Layout/Butt_Research/Push").GetComponent<Image>());
        buttonEnableImages.Add(EMainMenu.Home, transform.Find("C_LowUIBar/Butt_Layout/Butt_Home/Push").GetComponent<Image>());
        buttonEnableImages.Add(EMainMenu.Purchase, transform.Find("C_LowUIBar/Butt_Layout/Butt_Purchase/Push").GetComponent<Image>());
        buttonEnableImages.Add(EMainMenu.Office, transform.Find("C_LowUIBar/Butt_Layout/Butt_Office/Push").GetComponent<Image>());

        transform.Find("C_LowUIBar/Butt_Layout/Butt_Marketing").GetComponent<Button>().onClick.AddListener(OnMarketingClick);
        transform.Find("C_LowUIBar/Butt_Layout/Butt_Research").GetComponent<Button>().onClick.AddListener(OnReinforceClick);
        transform.Find("C_LowUIBar/Butt_Layout/Butt_Home").GetComponent<Button>().onClick.AddListener(OnHomeClick);
        transform.Find("C_LowUIBar/Butt_Layout/Butt_Purchase").GetComponent<Button>().onClick.AddListener(OnPurchaseClick);
        transform.Find("C_LowUIBar/Butt_Layout/Butt_Office").GetComponent<Button>().onClick.AddListener(() => OnOfficeClick());
        transform.Find("C_LowUIBar/Butt_Layout/Butt_BulkPurchase").GetComponent<Button>().onClick.AddListener(() => OnBulkPurchaseClick());

        // The ranking button gets a listener only on Android. On iPhone it is hidden, and in the
        // editor or on any other platform it stays visible without a listener.
        if (Application.isEditor)
        {
            // 에디터
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            transform.Find("C_TopUIBar/Btt_Ranking").GetComponent<Button>().onClick.AddListener(OnLeaderboardClick);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            transform.Find("C_TopUIBar/Btt_Ranking").gameObject.SetActive(false);
        }

        transform.Find("C_TopUIBar/Btt_Achievements").GetComponent<Button>().onClick.AddListener(OnAchievementsClick);
        transform.Find("C_TopUIBar/Btt_Option").GetComponent<Button>().onClick.AddListener(OnOptionClick);

        // Start sets the mode without calling SelectMenu, so no music is started and the visible
        // panel and highlight are whatever the scene already has.
        mode = EMainMenu.Home;

        // Every start of this menu resets the shared amount to 1 and writes the matching "X 1"
        // label.
        GenericSingleton<GameSetting>.instance.bulkPurchase = 1;
        transform.Find("C_LowUIBar/Butt_Layout/Butt_BulkPurchase/Icon").GetComponent<Text>().text = "X " + GenericSingleton<GameSetting>.instance.bulkPurchase.ToString();
    }

    public void SelectMenu(EMainMenu menu)
    {
        // Leaving Home saves the clip currently playing, so returning to Home resumes that track
        // instead of the default room clip.
        if(mode == EMainMenu.Home)
        {
            clips[mode] = GenericSingleton<BGMPlayer>.instance.Clip;
        }
        mode = menu;
        GenericSingleton<BGMPlayer>.instance.Play(clips[mode], true);
        // Exactly one panel stays active afterwards, the one whose key equals the new mode.
        foreach (KeyValuePair<EMainMenu, GameObject> panelEntry in panels)
        {
            panelEntry.Value.SetActive(panelEntry.Key == mode);
        }

        // Only the highlight image of the new tab stays visible, and the images for the other tabs
        // are hidden.
        foreach (KeyValuePair<EMainMenu, Image> entry in buttonEnableImages) {
            entry.Value.gameObject.SetActive(entry.Key == mode);
        }
    }

    void OnMarketingClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
        // Clicking the active tab again still plays the click sound but changes nothing else.
        if (mode == EMainMenu.Marketing)
            return;

        SelectMenu(EMainMenu.Marketing);
        // The tag is read after switching tabs, and it is passed on only when it is non-empty.
        var tag = transform.Find("C_LowUIBar/Butt_Layout/Butt_Marketing").tag;
        if (!string.IsNullOrEmpty(tag))
            GenericSingleton<DialogManager>.instance.setInteractedTag(tag);
    }

    void OnReinforceClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
        if (mode == EMainMenu.Reinforce)
            return;

        SelectMenu(EMainMenu.Reinforce);
        var tag = transform.Find("C_LowUIBar/Butt_Layout/Butt_Research").tag;
        if (!string.IsNullOrEmpty(tag))
            GenericSingleton<DialogManager>.instance.setInteractedTag(tag);
    }

    void OnHomeClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
        if (mode == EMainMenu.Home)
            return;

        SelectMenu(EMainMenu.Home);
        var tag = transform.Find("C_LowUIBar/Butt_Layout/Butt_Home").tag;
        if (!string.IsNullOrEmpty(tag))
            GenericSingleton<DialogManager>.instance.setInteractedTag(tag);
    }

    void OnPurchaseClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
        if (mode == EMainMenu.Purchase)
            return;

        SelectMenu(EMainMenu.Purchase);
        var tag = transform.Find("C_LowUIBar/Butt_Layout/Butt_Purchase").tag;
        if (!string.IsNullOrEmpty(tag))
            GenericSingleton<DialogManager>.instance.setInteractedTag(tag);
    }

    /// <summary>
    /// The playEffectSound parameter is not read here, so the click sound always plays.
    /// </summary>
    void OnOfficeClick(bool playEffectSound = true)
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
        if (mode == EMainMenu.Office)
            return;

        SelectMenu(EMainMenu.Office);
        var tag = transform.Find("C_LowUIBar/Butt_Layout/Butt_Office").tag;
        if (!string.IsNullOrEmpty(tag))
            GenericSingleton<DialogManager>.instance.setInteractedTag(tag);
    }

    /// <summary>
    /// Public, with an optional flag, so other code can cycle the amount without a click sound.
    /// </summary>
    public void OnBulkPurchaseClick(bool playEffectSound = true)
    {
        if (playEffectSound)
            GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        int bulkPurchase = GenericSingleton<GameSetting>.instance.bulkPurchase;
        // The cycle runs 1 → 10 → 50 → 1. A value outside these three matches no case and stays as
        // it is, but the label and the room and plant buttons are still refreshed.
        switch (bulkPurchase)
        {
            case 1:
                GenericSingleton<GameSetting>.instance.bulkPurchase = 10;
                break;
            case 10:
                GenericSingleton<GameSetting>.instance.bulkPurchase = 50;
                break;
            case 50:
                GenericSingleton<GameSetting>.instance.bulkPurchase = 1;
                break;
        }

        transform.Find("C_LowUIBar/Butt_Layout/Butt_BulkPurchase/Icon").GetComponent<Text>().text = "X " + GenericSingleton<GameSetting>.instance.bulkPurchase.ToString();

        // Rooms and plants are told to update after the amount changes, so their buttons reflect
        // the new bulk setting.
        foreach (Room room in GenericSingleton<GameManager>.instance.rooms)
        {
            room.UpdateButtonText();
        }

        foreach (Plant plant in GenericSingleton<GameManager>.instance.plants)
        {
            plant.UpdateButtonText();
        }
    }

    /// <summary>
    /// Registered only on Android, as set up in Start.
    /// </summary>
    void OnLeaderboardClick()
    {
        GenericSingleton<PlayGameServicesHelper>.instance.showLeaderboard();
    }

    void OnAchievementsClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
        // The popup opens by activating a child of this object, and nothing here closes it.
        transform.Find("AchievementsPopupPanel").gameObject.SetActive(true);
    }

    void OnOptionClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
        transform.Find("OptionPopupPanel").gameObject.SetActive(true);
    }

    /// <summary>
    /// A write-only property that sets interactable on the six bottom buttons. The top-bar buttons
    /// are not affected.
    /// </summary>
    public bool AllButtonEnabled
    {
        set
        {
            foreach (Button button in buttons)
            {
                button.interactable = value;
            }
        }
    }

    float deltaTime = 0.0f;
    private void Update()
    {
        // Exponential moving average that moves 10% toward each frame's time. For example, an
        // average of 0.02 and a frame of 0.03 give 0.02 + 0.01 × 0.1 = 0.021.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
    }
}
