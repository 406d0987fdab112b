/*
 * Drives the top bar through Boot.Do text commands (click, wait) and checks three things: the
 * achievements popup, the options popup and the ranking button. Results are read from UI Text and
 * Image components found by hierarchy path. Tests that check saving create a device with
 * Boot.NewDevice, act on it, then call Boot.Start again on the same device and read Boot.User
 * back. The path constants are prefixes that are joined, so Item + "6/Gauge/Text" names the sixth
 * achievement row. Find can reach inactive objects, while Label and Sprite use GameObject.Find and
 * need the target to be active.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Achievements, options, leaderboard (top bar buttons and their popups).
public class OptionsTests
{
    const string Top = "Canvas_GameMain/C_TopUIBar/";
    const string Ach = "Canvas_GameMain/AchievementsPopupPanel/Achievements/";
    /// <summary>
    /// Rows are numbered from 1, so row i + 1 shows the category whose first-level order_ is i.
    /// </summary>
    const string Item = Ach + "ScrollView/Viewport/Content/AchievementsItem_";
    const string Opt = "Canvas_GameMain/OptionPopupPanel/Option/";

    [Fact]
    public void AchievementsShowEachCategoryFromTheCountersAndPayUnlockAndSaveTheReward()
    {
        string device = Boot.NewDevice();
        Boot.Start(device);
        Boot.Do("click " + Top + "Btt_Achievements");
        Boot.Do("wait 1");

        // 한 항목 = 한 카테고리, AchievementsConcept의 order 순서 (1단계 제목)
        var units = Boot.User.achievements.units;
        // Nine rows are checked. For each order value 0 to 8, exactly one unit's level-1 entry
        // must carry it (Single throws otherwise), and its title must be the label of row order +
        // 1.
        for (int i = 0; i < 9; i++)
        {
            Assert.Equal(units.Values.Single(u => u[1].order_ == i)[1].title_, Label(Item + (i + 1) + "/Title"));
        }
        Assert.Equal("100%", Label(Item + "6/Gauge/Text"));   // 출석 1일 / 1일
        Assert.Equal("10%", Label(Item + "8/Gauge/Text"));    // 은화 100 / 1000

        // 목표 미달: 보상 버튼이 꺼져 있음
        string gold = Label(Top + "Gold/Text");
        // A click on a non-interactable button is answered by Boot.Do with text instead of being
        // delivered, and the unchanged gold shows that no reward was paid.
        Assert.Contains("not interactable", Boot.Do("click " + Item + "8/RewardButton"));
        Assert.Equal(gold, Label(Top + "Gold/Text"));

        Boot.Do("click " + Item + "6/RewardButton");
        Boot.Do("wait 3");
        // The payout is the level-1 reward_ of unit 6 added to the gold read before the click; the
        // 3 second wait lets it reach the label.
        Assert.Equal((int.Parse(gold) + units[6][1].reward_).ToString(), Label(Top + "Gold/Text"));
        Assert.Equal(1, Boot.User.achievements.GetLevel(6));
        Assert.Equal("출석 2", Label(Item + "6/Title"));
        Assert.Equal(100.0, PlayGamesPlatform.Instance.ReportedProgress[GooglePlayGameServicesIDs.achievement___1_6]);

        // 마지막 단계는 MAX
        Boot.User.AddTotalSolvedOrder(50);
        Boot.Do("wait 1");
        Boot.Do("click " + Item + "1/RewardButton");
        Boot.Do("wait 1");
        Boot.Do("click " + Item + "1/RewardButton");
        Boot.Do("wait 3");
        Assert.Equal("MAX", Label(Item + "1/RewardButton/Reward"));
        Assert.Equal("", Label(Item + "1/Gauge/Text"));
        Assert.True(PlayGamesPlatform.Instance.ReportedProgress.ContainsKey(GooglePlayGameServicesIDs.achievement___2));

        Assert.Contains("[Play Games] ShowAchievementsUI", Boot.Log(() => Boot.Do("click " + Ach + "PlayGamesButton")));
        Boot.Do("click " + Ach + "ReturnButton");
        Assert.False(Find("Canvas_GameMain/AchievementsPopupPanel").activeSelf);

        // No autosave wait is taken here, so both claimed levels must already be stored when the
        // same device starts again.
        Boot.Start(device);
        Assert.Equal(1, Boot.User.achievements.GetLevel(6));
        Assert.Equal(2, Boot.User.achievements.GetLevel(1));
    }

    [Fact]
    public void OptionsMuteAndQualityAreShownSavedAndRestoredAtTheNextStart()
    {
        string device = Boot.NewDevice();
        Boot.Start(device);
        Boot.Do("click " + Top + "Btt_Option");
        Boot.Do("wait 1");
        Assert.Equal("Sound_On", Sprite(Opt + "BgmButton/State"));
        Assert.False(Find(Opt + "LanguageEnglish_Btn").activeSelf);   // 에디터에서만

        Boot.Do("click " + Opt + "BgmButton");
        Boot.Do("click " + Opt + "EffectButton");
        Assert.True(GenericSingleton<BGMPlayer>.instance.Mute);
        Assert.True(GenericSingleton<EffectPlayer>.instance.Mute);
        Assert.Equal("Sound_Off", Sprite(Opt + "EffectButton/State"));

        Assert.Equal("높음", Label(Opt + "QualityButton/Text"));
        // Each click steps the quality from 높음 to 보통, 낮음, back to 높음 and again to 보통, with target
        // frame rates 60, 30 and 15. The final 보통 (30) is the value checked after the restart.
        foreach (var (label, rate) in new[] { ("보통", 30), ("낮음", 15), ("높음", 60), ("보통", 30) })
        {
            Boot.Do("click " + Opt + "QualityButton");
            Assert.Equal(label, Label(Opt + "QualityButton/Text"));
            Assert.Equal(rate, Application.targetFrameRate);
        }

        Assert.Contains("OpenURL: market://details", Boot.Log(() => Boot.Do("click " + Opt + "ReviewButton")));
        Boot.Do("click " + Opt + "ReturnButton");
        Assert.False(Find("Canvas_GameMain/OptionPopupPanel").activeSelf);
        Boot.Do("wait 31");   // 자동 저장

        // Mute and frame rate are applied at start, before the options popup is opened again.
        Boot.Start(device);
        Assert.True(GenericSingleton<BGMPlayer>.instance.Mute);
        Assert.True(GenericSingleton<EffectPlayer>.instance.Mute);
        Assert.Equal(30, Application.targetFrameRate);
        Boot.Do("click " + Top + "Btt_Option");
        Boot.Do("wait 1");
        Assert.Equal("Sound_Off", Sprite(Opt + "BgmButton/State"));
        Assert.Equal("보통", Label(Opt + "QualityButton/Text"));
    }

    [Fact]
    public void OnTheEditorTheLanguageButtonsSwitchTheLabelsAndReviewOpensTheWebStore()
    {
        // On WindowsEditor the language buttons are active, and the review button opens the https
        // store page instead of the market: scheme seen on the default platform.
        Boot.Start(platform: "WindowsEditor");
        Boot.Do("click " + Top + "Btt_Option");
        Boot.Do("wait 1");

        // Switching the language relabels texts outside the popup too, such as the top bar button
        // and the bottom Home button.
        Boot.Do("click " + Opt + "LanguageEnglish_Btn");
        Assert.Equal("Options", Label(Top + "Btt_Option/Text"));
        Assert.Equal("Music", Label(Opt + "BgmButton/Text"));
        Assert.Equal("Home", Label("Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Home/Text"));
        Boot.Do("click " + Opt + "LanguageKorean_Btn");
        Assert.Equal("옵션", Label(Top + "Btt_Option/Text"));

        Assert.Contains("OpenURL: https://play.google.com/store/apps/details", Boot.Log(() => Boot.Do("click " + Opt + "ReviewButton")));
    }

    [Fact]
    public void TheRankingButtonShowsTheLeaderboardOnAndroidAndIsHiddenOnIos()
    {
        Boot.Start();
        Assert.Contains("[Play Games] ShowLeaderboardUI", Boot.Log(() => Boot.Do("click " + Top + "Btt_Ranking")));

        // On IPhonePlayer the ranking button is inactive, so it is reached through Find.
        Boot.Start(platform: "IPhonePlayer");
        Assert.False(Find(Top + "Btt_Ranking").activeSelf);
    }

    // GameObject.Find skips inactive objects: look below the (active) root instead
    private static GameObject Find(string path)
    {
        int slash = path.IndexOf('/');
        // The text before the first slash must name an active root object. The rest is resolved
        // with Transform.Find, which also returns inactive children.
        return GameObject.Find(path.Substring(0, slash)).transform.Find(path.Substring(slash + 1)).gameObject;
    }

    private static string Label(string path)
    {
        // GameObject.Find returns null for an inactive object, so the label must be active when
        // read.
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    private static string Sprite(string path)
    {
        // Returns the sprite asset's name, for example Sound_On or Sound_Off for the sound
        // toggles.
        return GameObject.Find(path).GetComponent<Image>().sprite.name;
    }
}
