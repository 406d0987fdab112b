/*
 * Drives the game from tests through Boot.Start, Boot.Do commands and UnityHost.Advance, which
 * moves game time by the given seconds so dialogs, animations and condition checks can run. UI is
 * read by paths under Canvas_GameMain. The tests treat an empty Boot.Do reply as an accepted click
 * and any other text as a refused one. Dialog progress is stored as CloudPlayerPrefs "play" keys
 * named dialog_<id>_played, so marking a key makes that dialog count as completed. PlayOnly uses
 * this so that only the named dialogs can still start, and DialogManager.playingDialogs shows
 * which ones are running.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tutorial dialogs (DialogManager, ConditionChecker, intro animation) and localization (LocalizedText, Option language, FlowText).
/// </summary>
public class TutorialTests
{
    /// <summary>
    /// Ends with a slash so child paths can be appended; Find trims the slash, so the bare prefix
    /// also resolves to the dialog object itself.
    /// </summary>
    private const string Dialog = "DialogManager/IllustDialog/";
    /// <summary>
    /// Every dialog id PlayOnly can mark as completed; any id missing here would never be marked
    /// and could start unexpectedly.
    /// </summary>
    private static readonly string[] Dialogs = { "Intro", "BuyRoom", "Power", "Upgrade", "Marketing", "Research", "Popularity", "Reopen", "Crew", "Compose", "Ending" };

    [Fact]
    public void NewPlayerGetsTheIntroInTheOfficeAndItsEndPlaysTheIntroAnimationBackToHome()
    {
        // With the tutorial on, a new player starts in the office and the intro dialog is already
        // showing.
        Boot.Start(tutorial: true);
        Assert.True(Find("OfficePanel").activeSelf);
        Assert.Equal("비서", Text(Dialog + "SpeechPanel/Speaker"));
        Assert.Equal("안녕하세요, 사장님!", Text(Dialog + "SpeechPanel/Speech"));
        // Next and Previous step through the speech lines in both directions; after two Nexts the
        // speaker changes.
        Click(Dialog + "NextButton");
        Assert.Equal("오늘부터 이 건물을 맡으시게 되었어요.", Text(Dialog + "SpeechPanel/Speech"));
        Click(Dialog + "PreviousButton");
        Assert.Equal("안녕하세요, 사장님!", Text(Dialog + "SpeechPanel/Speech"));
        Click(Dialog + "NextButton");
        Click(Dialog + "NextButton");
        Assert.Equal("사장", Text(Dialog + "SpeechPanel/Speaker"));
        Click(Dialog + "CompleteButton");

        // manual interaction on Tutorial_Hire: everything else of the main menu is blocked until it is clicked
        Assert.False(Find(Dialog).activeSelf);
        // The bar's Home button and the gold hire button are both refused while the tutorial waits
        // for the ad hire click.
        Assert.NotEqual("", Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Home"));
        Assert.NotEqual("", Boot.Do("click Canvas_GameMain/OfficePanel/GoldHireButton"));
        Click("OfficePanel/AdHireButton");
        // Half a second is enough for the follow-up dialog to appear and for the bar to become
        // interactable again.
        UnityHost.Advance(0.5f);
        Assert.True(Find("C_LowUIBar/Butt_Layout/Butt_Home").GetComponent<Button>().IsInteractable());
        Assert.Equal("안녕하세요!", Text(Dialog + "SpeechPanel/Speech"));
        Click(Dialog + "NextButton");
        Click(Dialog + "CompleteButton");

        // the intro animation runs while the tutorial waits; its fade-in returns to home, its fade-out ends it
        Assert.True(Find("DialogManager/IntroImage").activeSelf);
        // While the intro animation plays, the tutorial is switched off.
        Assert.True(GenericSingleton<GameManager>.instance.turnOffTutorial);
        // At 2.5 seconds the fade-in has returned to home with no dialog running. At 4.5 seconds
        // the image is gone, the tutorial is back on and only BuyRoom is queued.
        UnityHost.Advance(2.5f);
        Assert.False(Find("OfficePanel").activeSelf);
        Assert.Empty(GenericSingleton<DialogManager>.instance.playingDialogs);
        UnityHost.Advance(2f);
        Assert.False(Find("DialogManager/IntroImage").activeSelf);
        Assert.False(GenericSingleton<GameManager>.instance.turnOffTutorial);
        Assert.Equal(new[] { "BuyRoom" }, GenericSingleton<DialogManager>.instance.playingDialogs.Keys.ToArray());
        Assert.True(Find("C_LowUIBar/Butt_Layout/Butt_Office").GetComponent<Button>().IsInteractable());
        Assert.False(Find("C_LowUIBar/Butt_Layout/Butt_Marketing").GetComponent<Button>().IsInteractable());
    }

    [Fact]
    public void CompletedDialogsAreSavedAndNotReplayedAfterARestartAndTheirOpenTagsStayOpen()
    {
        // The same device id is passed to both starts, so the second start reads what the first
        // one saved.
        string device = Boot.NewDevice();
        Boot.Start(device);
        // Only Research, Marketing and Upgrade stay pending, and Research is then played through
        // from its menu tab.
        PlayOnly("Research", "Marketing", "Upgrade");
        Click("C_LowUIBar/Butt_Layout/Butt_Research");
        UnityHost.Advance(0.5f);
        Click(Dialog + "NextButton");
        Click(Dialog + "CompleteButton");
        UnityHost.Advance(1f);

        // After the restart no dialog plays, because every id except Marketing and Upgrade is
        // marked completed.
        Boot.Start(device, tutorial: true);
        Assert.Empty(GenericSingleton<DialogManager>.instance.playingDialogs);
        Assert.False(Find(Dialog).activeSelf);
        Assert.All(new[] { "Home", "Office", "Marketing" },
            menu => Assert.True(Find("C_LowUIBar/Butt_Layout/Butt_" + menu).GetComponent<Button>().IsInteractable()));
        Assert.False(Find("C_LowUIBar/Butt_Layout/Butt_Purchase").GetComponent<Button>().IsInteractable()); // Marketing's tag

        // Marketing's chapter opens its tag; its ad roll turns the bar's buttons off and on again, Upgrade's tag stays locked
        Click("C_LowUIBar/Butt_Layout/Butt_Marketing");
        UnityHost.Advance(0.5f);
        // The first Complete closes Marketing's opening line; the dialog then waits for the ad
        // roll.
        Click(Dialog + "CompleteButton");
        UnityHost.Advance(0.5f);
        Click("MarketingPanel/Rolling_Ads/Button");
        // Seven seconds lets the ad roll finish before the dialog's last line is completed.
        UnityHost.Advance(7f);
        Click(Dialog + "CompleteButton");
        Assert.True(Find("C_LowUIBar/Butt_Layout/Butt_Purchase").GetComponent<Button>().IsInteractable());
        // The exact refusal text is checked, not only that the reply is non-empty.
        Assert.Equal("Butt_Research is not interactable", Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Research"));
    }

    [Fact]
    public void ManualInteractionOnAnEventTriggerWaitsForItsClickAndAnAutoOneGoesOnAfterThreeSeconds()
    {
        Boot.Start();
        PlayOnly("BuyRoom", "Upgrade");
        // Completes BuyRoom's opening dialog; its manual trigger then blocks the bar until the
        // room is bought.
        Click(Dialog + "CompleteButton");
        Assert.NotEqual("", Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Home"));
        Click("GamePanel/Floor_1/Scroll/Panel/Room_1/frame/Cover/BuyButton");
        UnityHost.Advance(0.5f);
        // Buying room 1 sets its level to 1. That does not meet Upgrade's condition, so no dialog
        // runs.
        Assert.Equal(1, Boot.User.GetRoomData(1).level);
        Assert.Empty(GenericSingleton<DialogManager>.instance.playingDialogs);

        // Level 2 meets Upgrade's condition. Upgrade's trigger is automatic: at 0.5 seconds it is
        // registered but hidden, and the bar stays blocked. At 3.0 seconds it is still hidden, and
        // by 3.5 seconds its speech shows.
        Boot.User.GetRoomData(1).Upgrade(2);
        UnityHost.Advance(0.5f);
        Assert.Equal(new[] { "Upgrade" }, GenericSingleton<DialogManager>.instance.playingDialogs.Keys.ToArray());
        Assert.False(Find(Dialog).activeSelf);
        Assert.NotEqual("", Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Home"));
        UnityHost.Advance(2.5f);
        Assert.False(Find(Dialog).activeSelf);
        UnityHost.Advance(0.5f);
        Assert.Equal("강화할수록 별과 등급이 올라가요.", Text(Dialog + "SpeechPanel/Speech"));
        // Click requires an empty reply, so this passes only if Home is accepted once the dialog
        // shows.
        Click("C_LowUIBar/Butt_Layout/Butt_Home");
    }

    [Fact]
    public void DialogsWhoseConditionsHoldTogetherPlayOneAtATimeByOrder()
    {
        Boot.Start();
        PlayOnly("Popularity", "Reopen");
        // Both conditions become true in the same step, yet only Popularity plays. Reopen waits
        // until Popularity is completed.
        Boot.User.SetPopularityReward(0, 1);
        Boot.User.AddTotalExpansionCount(1);
        UnityHost.Advance(0.5f);
        Assert.Equal(new[] { "Popularity" }, GenericSingleton<DialogManager>.instance.playingDialogs.Keys.ToArray());
        Click(Dialog + "CompleteButton");
        UnityHost.Advance(0.5f);
        Assert.Equal(new[] { "Reopen" }, GenericSingleton<DialogManager>.instance.playingDialogs.Keys.ToArray());
    }

    [Theory]
    [InlineData("Ending")]     // completed stories (Reopen, Compose) with reopen count 2
    [InlineData("Upgrade")]    // room 1 level >= 2
    [InlineData("Power")]      // free power <= 0
    [InlineData("Marketing")]  // first page entered: Menu_Marketing
    [InlineData("Reopen")]     // reopen count >= 1
    [InlineData("Popularity")] // popularity 1 reward taken
    [InlineData("Crew")]       // ConditionChecker Exist: a part-timer of level >= 2
    [InlineData("Compose")]    // ConditionChecker Duplicated: two part-timers of one kind
    public void ADialogComesOnlyWhenItsConditionHolds(string dialog)
    {
        Boot.Start();
        // For Ending, Compose stays pending so that marking it played can serve as the trigger.
        // Before that point, Compose cannot start because there is no pair of part-timers.
        PlayOnly(dialog, dialog == "Ending" ? "Compose" : dialog);
        if (dialog == "Ending")
        {
            // Reaching a reopen count of 2 does not by itself start Ending until Compose also
            // counts as completed.
            Boot.User.AddTotalExpansionCount(2);
        }
        if (dialog == "Crew" || dialog == "Compose")
        {
            // A single part-timer satisfies neither the level nor the duplicate check until the
            // trigger below.
            Boot.User.AddPartTimer(new PartTimerData(1, "first"));
        }
        UnityHost.Advance(0.5f);
        // Before the trigger, no dialog may start, even after half a second of checks.
        Assert.Empty(GenericSingleton<DialogManager>.instance.playingDialogs);

        switch (dialog)
        {
            case "Ending": CloudPlayerPrefs.SetInt("play", "dialog_Compose_played", 1); break;
            case "Upgrade": Boot.User.GetRoomData(1).Upgrade(2); break;
            case "Power": Click("GamePanel/Floor_1/Scroll/Panel/Room_1/frame/Cover/BuyButton"); break;
            case "Marketing": Click("C_LowUIBar/Butt_Layout/Butt_Marketing"); break;
            case "Reopen": Boot.User.AddTotalExpansionCount(1); break;
            case "Popularity": Boot.User.SetPopularityReward(0, 1); break;
            case "Crew": Boot.User.GetPartTimerData("first").SetLevel(2); break;
            case "Compose": Boot.User.AddPartTimer(new PartTimerData(1, "second")); break;
        }
        UnityHost.Advance(0.5f);
        Assert.Equal(new[] { dialog }, GenericSingleton<DialogManager>.instance.playingDialogs.Keys.ToArray());
    }

    [Fact]
    public void LabelsShowKoreanAndTheEditorsLanguageButtonsSwitchThemToEnglish()
    {
        // The WindowsEditor platform shows the language buttons; the default start in the next
        // test hides them.
        Boot.Start(platform: "WindowsEditor");
        Assert.Equal("홈", Text("C_LowUIBar/Butt_Layout/Butt_Home/Text"));
        Click("C_TopUIBar/Btt_Option");
        // A tenth of a second lets the option popup open before its buttons are clicked.
        UnityHost.Advance(0.1f);
        // Switching the language relabels text already on screen, both in the bar and in the
        // popup.
        Click("OptionPopupPanel/Option/LanguageEnglish_Btn");
        Assert.Equal("Home", Text("C_LowUIBar/Butt_Layout/Butt_Home/Text"));
        Assert.Equal("Close", Text("OptionPopupPanel/Option/ReturnButton/Text"));
        Click("OptionPopupPanel/Option/LanguageKorean_Btn");
        Assert.Equal("홈", Text("C_LowUIBar/Butt_Layout/Butt_Home/Text"));
    }

    [Fact]
    public void OnAndroidThereAreNoLanguageButtons()
    {
        Boot.Start();
        Click("C_TopUIBar/Btt_Option");
        UnityHost.Advance(0.1f);
        Assert.False(Find("OptionPopupPanel/Option/LanguageEnglish_Btn").activeSelf);
    }

    [Fact]
    public void TheTickerScrollsEveryKeywordTextAndAMissingKeyShowsThePlaceholder()
    {
        Boot.Start();
        Text ticker = Find("C_TopUIBar/FlowPanel/Text").GetComponent<Text>();
        // The ticker's text holds the localized values of Flow_Text_1 to Flow_Text_3.
        Assert.All(new[] { 1, 2, 3 }, i => Assert.Contains(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Flow_Text_" + i), ticker.text));
        float x = ticker.rectTransform.anchoredPosition.x;
        UnityHost.Advance(1f);
        // After one second the ticker has moved about 100 units left; the check allows ±1 for
        // frame timing.
        Assert.InRange(ticker.rectTransform.anchoredPosition.x, x - 101f, x - 99f);

        LocalizedText label = Find("C_LowUIBar/Butt_Layout/Butt_Home/Text").GetComponent<LocalizedText>();
        // For a key with no entry, the label shows a placeholder that includes the key name
        // without its @local: prefix.
        label.key = "@local:Menu_Missing";
        label.UpdateLocalizedText();
        Assert.Equal("Localized text not found or empty Menu_Missing.", Text("C_LowUIBar/Butt_Layout/Butt_Home/Text"));
    }

    /// Marks every other dialog completed and turns the tutorial on (the start had it off, so every menu tab is open).
    private static void PlayOnly(params string[] pending)
    {
        // Every id not listed as pending is marked completed in the save.
        foreach (string id in Dialogs.Except(pending))
        {
            CloudPlayerPrefs.SetInt("play", "dialog_" + id + "_played", 1);
        }
        // Turning the tutorial back on and advancing half a second lets condition checks run for
        // the pending dialogs.
        GenericSingleton<GameManager>.instance.turnOffTutorial = false;
        UnityHost.Advance(0.5f);
    }

    private static GameObject Find(string path)
    {
        // Searches below Canvas_GameMain, and the trailing slash is trimmed so that prefixes like
        // Dialog resolve.
        return GameObject.Find("Canvas_GameMain").transform.Find(path.TrimEnd('/')).gameObject;
    }

    private static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    private static void Click(string path)
    {
        // Fails the test unless Boot.Do accepts the click with an empty reply.
        Assert.Equal("", Boot.Do("click Canvas_GameMain/" + path));
    }
}
