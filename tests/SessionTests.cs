using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// Session life: version check, sign-in, saving, time away, attendance, back button.
public class SessionTests
{
    static GameManager Game { get { return GenericSingleton<GameManager>.instance; } }

    // The open common popup (loading or main screen) as a player reads it: title|message|description, "" when none shows.
    static string Popup()
    {
        GameObject panel = Game.commonPopupPanel;
        if (panel == null || !panel.activeInHierarchy)
            return "";
        return string.Join("|", new[] { "Title", "Message", "Description" }.Select(n => panel.transform.Find("CommonPopup/Contents/" + n).GetComponent<Text>().text));
    }

    // Presses a button of the open popup: "Ok", "No" or "Check".
    static void Press(string button)
    {
        Transform panel = Game.commonPopupPanel.transform;
        Assert.Equal("", Boot.Do("click " + panel.parent.name + "/" + panel.name + "/CommonPopup/Contents/" + button));
        UnityHost.Advance(0.5f);
    }

    static string SaveFile(string device)
    {
        return Directory.GetFiles(device, "play.json", SearchOption.AllDirectories).Single();
    }

    // A copy of a device whose player bought floor 1, has research raising the away income by 15% and quit with back + OK
    // (save written), with keys of the save set as an earlier session would have left them.
    static string SavedPlayer(params string[] keyValues)
    {
        string device = Boot.NewDevice();
        foreach (string file in Directory.GetFiles(roomPlayer.Value, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(device, Path.GetRelativePath(roomPlayer.Value, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        JObject save = JObject.Parse(File.ReadAllText(SaveFile(device)));
        save["lastPlayedTime"] = KstAgo(TimeSpan.Zero);
        save["userData_reinforceAdvanceBreakIncomeRateIncreaseBonusRate"] = "15";
        for (int i = 0; i < keyValues.Length; i += 2)
            save[keyValues[i]] = keyValues[i + 1];
        File.WriteAllText(SaveFile(device), save.ToString());
        return device;
    }

    static readonly Lazy<string> roomPlayer = new Lazy<string>(() =>
    {
        string device = Boot.NewDevice();
        Boot.Start(device);
        Boot.Do("click Canvas_GameMain/GamePanel/Floor_1/Scroll/Panel/Room_1/frame/Cover/BuyButton");
        Boot.Do("key Escape");
        UnityHost.Advance(0.5f);
        Press("Ok");
        Assert.True(UnityHost.QuitRequested);
        return device;
    });

    // The game's clock (KST) some time ago, written as the game writes it.
    static string KstAgo(TimeSpan away)
    {
        return DateTime.UtcNow.AddHours(9).Subtract(away).ToString();
    }

    static string WithServer(string latestVersion, float seconds, string platform = "Android")
    {
        string server = Boot.NewDevice();
        if (latestVersion != null)
            File.WriteAllText(Path.Combine(server, "latestVersion"), latestVersion);
        Environment.SetEnvironmentVariable("UNITY_WWW_DIR", server);
        try
        {
            Boot.Start(platform: platform, seconds: seconds);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_WWW_DIR", null);
        }
        return Popup();
    }

    [Fact]
    public void ForcedUpdatePopupOpensTheStoreAndQuits()
    {
        Assert.StartsWith("업데이트 안내|", WithServer("1.0.0-release.1+31 /-/ true", 12));
        Assert.Contains("OpenURL: market://details?id=", Boot.Log(() => Press("Check")));
        Assert.True(UnityHost.QuitRequested);
    }

    [Theory]
    [InlineData("1.0.0-release.1+31 /-/ false", "업데이트 안내|", true)]   // optional update: its button goes on loading
    [InlineData(null, "인터넷 연결 실패|", false)]                          // no version file: connection failed, its button quits
    public void VersionRules(string latestVersion, string title, bool continues)
    {
        Assert.StartsWith(title, WithServer(latestVersion, 12));
        Press("Check");
        UnityHost.Advance(12f);
        Assert.Equal(continues, Game.gameMainFlag);
        Assert.Equal(!continues, UnityHost.QuitRequested);
    }

    [Theory]
    [InlineData("Android", "PlayData", "playgames.google.com")]    // Play Games server auth code to Firebase
    [InlineData("IPhonePlayer", "PlayData", "google.com")]         // Google Sign-In id token (NativeFuture) to Firebase
    [InlineData("WindowsEditor", "EditorPlayData", null)]          // editor: no sign-in, the editor's save folder
    public void SignInPerPlatformLoadsTheSaveOfItsUser(string platform, string folder, string provider)
    {
        string device = Boot.NewDevice();
        Boot.Start(device, platform);

        Assert.True(Game.gameMainFlag);
        Firebase.Auth.FirebaseUser user = Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser;
        Assert.Equal(provider, user == null ? null : user.ProviderId);
        string owner = user == null ? Environment.MachineName : user.UserId;
        Assert.EndsWith(Path.Combine(folder, owner, "play.json"), SaveFile(device));
    }

    [Fact]
    public void RepeatedGoogleSignInOnIosKeepsOneHelperObject()
    {
        Boot.Start(platform: "IPhonePlayer");
        GoogleSignInHelper helper = GenericSingleton<GoogleSignInHelper>.instance;
        helper.StartCoroutine(helper.SignIn(null));
        UnityHost.Advance(1f);
        Assert.Single(Resources.FindObjectsOfTypeAll<Google.Impl.SignInHelperObject>());
    }

    [Fact]
    public void SignInThatKeepsFailingShowsLoginFailedAfterItsRetries()
    {
        // A desktop player build: the game signs in only on Android, iOS and in the editor, so each of its 5 tries fails.
        Boot.Start(platform: "LinuxPlayer", seconds: 15);
        Assert.StartsWith("로그인 실패|", Popup());
        Press("Check");
        Assert.True(UnityHost.QuitRequested);
    }

    [Fact]
    public void FirstRunWritesProfileAndEmptySaveThenAutoInAppAndGoldUseSaves()
    {
        string device = Boot.NewDevice();
        Boot.Start(device);
        string folder = Path.GetDirectoryName(SaveFile(device));
        Assert.True(File.Exists(Path.Combine(folder, "profile")));
        Assert.Equal("{}", File.ReadAllText(SaveFile(device)));

        UnityHost.Advance(30f);   // AutoSave every 30 seconds
        Assert.Contains("\"lastPlayedTime\"", File.ReadAllText(SaveFile(device)));

        const string shop = "click Canvas_GameMain/PurchasePanel/ScrollRect_Layout/Shop_Layout/";
        Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Purchase");
        UnityHost.Advance(0.5f);
        Boot.Do(shop + "Silver_1/BuyButt");       // silver for gold: a GoldUse save
        UnityHost.Advance(0.5f);
        Press("Ok");
        Press("Check");
        UnityPurchasing.TestPaid = true;           // gold by a paid in-app purchase: an InApp save
        try
        {
            Boot.Do(shop + "Gold_1/BuyButton");
            UnityHost.Advance(0.5f);
            Press("Ok");
        }
        finally
        {
            UnityPurchasing.TestPaid = false;
        }
        UnityHost.Advance(1f);
        string[] names = Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
        foreach (string topic in new[] { "GoldUse", "InApp" })
            Assert.Single(names, n => Regex.IsMatch(n, @"^\d{4}-\d\d-\d\d \d\d:\d\d:[\d.]+ KST_" + topic + @"_play\.json$"));
    }

    [Fact]
    public void FirstCloudLoadUploadsAndKeepsTheProgressSavedOnTheDevice()
    {
        string device = Boot.NewDevice();
        JObject local = new JObject { ["saved_game_version"] = Application.version, ["userData_totalGold"] = "777" };
        File.WriteAllText(Path.Combine(device, "PlayerPrefs.json"), new JObject { ["play.json"] = local.ToString() }.ToString());
        Boot.Start(device);
        Assert.Equal(777, (int)Boot.User.totalGold);
        Assert.Equal("777", (string)JObject.Parse(File.ReadAllText(SaveFile(device)))["userData_totalGold"]);
    }

    [Fact]
    public void TimeAwayOnStartOrResumeShowsTheAwayPopupOkAddsSilverCancelQuits()
    {
        // a beginner's income: floor 1's 10 silver/s, no research; 10% of it is under one silver a second
        string device = SavedPlayer("lastPlayedTime", KstAgo(TimeSpan.FromMinutes(90)), "userData_reinforceAdvanceBreakIncomeRateIncreaseBonusRate", "0");
        Boot.Start(device);
        Assert.Matches(@"^휴식 수입\|.*\|비운 시간: 1시간 30분\n\n수입: .* \(10%\)$", Popup());
        var silver = Boot.User.totalSilver;
        Press("Ok");
        Assert.Equal("", Popup());
        Assert.InRange((int)(Boot.User.totalSilver - silver), 90 * 60 - 1, 91 * 60);
        File.Delete(SaveFile(device));
        UnityHost.Advance(30f);   // autosave runs again
        Assert.True(File.Exists(SaveFile(device)));

        Boot.Do("pause");
        CloudPlayerPrefs.SetString("play", "lastPlayedTime", KstAgo(TimeSpan.FromMinutes(5)));
        Boot.Do("resume");
        UnityHost.Advance(0.5f);
        Assert.Matches(@"^휴식 수입\|.*\|비운 시간: 5분\n\n", Popup());
        Press("No");
        Assert.True(UnityHost.QuitRequested);
        Assert.Null(Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser);
    }

    [Fact]
    public void AwayIncomeIsTenPercentPlusResearchForAtMostOneDay()
    {
        Boot.Start(SavedPlayer("lastPlayedTime", KstAgo(TimeSpan.FromDays(2))));

        // floor 1 earns 10 silver/s; (10% + 15%) of it is 2.5 a second, for one day at most
        Assert.EndsWith("비운 시간: 48시간 0분\n\n수입: 216.00A 은화 (25%)", Popup());
    }

    [Fact]
    public void NewDayRaisesTheAttendanceCount()
    {
        int yesterday = (DateTime.UtcNow.AddHours(9) - DateTime.MinValue).Days - 1;
        Boot.Start(SavedPlayer("userData_lastAttendanceDate", yesterday.ToString(), "userData_cumulativeAttendanceCount", "3"));
        Assert.Equal(4, Boot.User.cumulativeAttendanceCount);
    }

    [Fact]
    public void BackShowsQuitPopupCancelStaysOkSavesAndQuitsAndAnswersAnOpenPopup()
    {
        string device = Boot.NewDevice();
        Boot.Start(device);
        Boot.Do("key Escape");
        UnityHost.Advance(0.5f);
        Assert.Equal("게임 종료|저장하고 종료할까요?|", Popup());
        Press("No");
        Assert.Equal("", Popup());
        Assert.False(UnityHost.QuitRequested);

        Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Purchase");
        UnityHost.Advance(0.5f);
        Boot.Do("click Canvas_GameMain/PurchasePanel/ScrollRect_Layout/Shop_Layout/Silver_1/BuyButt");
        UnityHost.Advance(0.5f);
        Assert.NotEqual("", Popup());
        Boot.Do("key Escape");   // back cancels the open purchase popup
        UnityHost.Advance(0.5f);
        Assert.Equal("", Popup());
        Assert.Equal(100, (int)Boot.User.totalGold);

        Boot.Do("key Escape");
        UnityHost.Advance(0.5f);
        Press("Ok");
        Assert.True(UnityHost.QuitRequested);
        Assert.Null(Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser);
        Assert.Contains("\"lastPlayedTime\"", File.ReadAllText(SaveFile(device)));
    }

    [Fact]
    public void APopupHandlerThatClearsTheHandlersLetsTheRestOfTheClickRun()
    {
        Boot.Start();
        CommonPopupManager popup = Game.commonPopupPanel.GetComponent<CommonPopupManager>();
        int calls = 0;
        popup.AddOkCallback(() => { calls++; popup.RemoveAllCallback(); });
        popup.AddOkCallback(() => calls++);
        popup.OnOkClick();
        Assert.Equal(2, calls);
    }

    [Theory]
    [InlineData("1.0.0-release.1+10", 1, "True")]   // an older build: the save is kept and migrated (tutorial off for a built floor)
    [InlineData("unknown", 0, "False")]             // not a version: the save is wiped
    public void SavedVersionOlderIsMigratedUnparsableIsWiped(string savedVersion, int floorsKept, string optionDialog)
    {
        Boot.Start(SavedPlayer("saved_game_version", savedVersion));
        Assert.Equal(floorsKept, Boot.User.GetMaximumFloorOfRoomsBought());
        Assert.Equal(optionDialog, CloudPlayerPrefs.GetString("play", "option_dialog_enabled"));
        Assert.Equal(Application.version, CloudPlayerPrefs.GetString("play", "saved_game_version"));
    }
}
