/*
 * Tests hiring, placing, composing, firing and levelling part-timers, both by UI clicks and by
 * direct calls on PartTimerData, RoomData and GameManager. Most tests begin with OpenOffice, which
 * starts the game, buys room 1 and opens the office panel. Click sends a click, requires an empty
 * reply and advances 0.2 s, while UnityHost.Advance moves game time so that popups and effects can
 * finish. Random.InitState seeds Unity's generator before gold hires, so each run hires the same
 * way. Save tests reuse a device from Boot.NewDevice and advance past the autosave time before
 * calling Boot.Start again.
 */
using System.IO;
using System.Linq;
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Part-timers: hiring by gold and by ad, the part-timer screen, work in rooms, levels and experience.
/// </summary>
public class PartTimerTests
{
    private const string Office = "Canvas_GameMain/OfficePanel/";
    private const string Popup = "Canvas_GameMain/CommonPopupPanel/CommonPopup/Contents/";
    private const string Panel = "Canvas_GameMain/PartTimerPanel/";
    private const string Slot = Panel + "Deployed Pannel/ParttimerBox/PTSlot_1";
    /// <summary>
    /// The trailing space is part of the name, so List + "(0)" yields the first list row,
    /// "PartTimerUI_ListSlot (0)".
    /// </summary>
    private const string List = Panel + "Deployed Pannel/Scroll View/CharacterSlot/PartTimer_Panel/PartTimerUI_ListSlot ";
    private const string Detail = Panel + "DetailPanel/Panel/";
    private const string Room = "Canvas_GameMain/GamePanel/Floor_1/Scroll/Panel/Room_";

    [Fact]
    public void HireByGoldConfirmsShowsTheHiringPopupAfterItsEffectsThenSpendsGoldAndSaves()
    {
        string device = Boot.NewDevice();
        OpenOffice(device);
        // Seeding before the hire fixes which part-timer the draw produces.
        Random.InitState(1);
        Click(Office + "GoldHireButton");
        Assert.Equal(Localized("Parttimer_Hiring_Confirm_Description"), Text(Popup + "Message"));
        Click(Popup + "Ok");
        // After Ok the effect panel plays first and the popup contents stay hidden. The result
        // popup with PT_Light appears only after 3 more seconds.
        UnityHost.Advance(0.5f);
        Assert.True(Find("Canvas_GameMain/CommonPopupPanel/EffectPanel").activeSelf);
        Assert.False(Find(Popup).activeInHierarchy);
        UnityHost.Advance(3f);
        Assert.True(Find(Popup + "PT_Light").activeSelf);
        string message = Text(Popup + "Message");
        Click(Popup + "Check");
        UnityHost.Advance(0.5f);

        PartTimerData hired = Boot.User.GetAllPartTimerDatas().Values.Single();
        // The message read before closing is the hiring description, formatted with the hired
        // part-timer's koreanName_ and level.
        Assert.Equal(string.Format(Localized("Parttimer_Hiring_Description"), hired.concept.koreanName_, hired.level), message);
        // 90 is the new user's 100 gold less the 10 spent on the hire.
        Assert.Equal(new BigInteger(90), Boot.User.totalGold);
        // Gold spending writes its own *_GoldUse_play.json next to play.json, and both files must
        // contain the hired key.
        string goldUse = Directory.GetFiles(device, "*_GoldUse_play.json", SearchOption.AllDirectories).Single();
        Assert.Contains(hired.key, File.ReadAllText(goldUse));
        Assert.Contains(hired.key, File.ReadAllText(Directory.GetFiles(device, "play.json", SearchOption.AllDirectories).Single()));
    }

    [Fact]
    public void HiringWithTooLittleGoldOrNoFreeSlotShowsItsPopup()
    {
        OpenOffice();
        // Subtracting 95 leaves 5 gold, below the hire price, so the no-money popup opens.
        Boot.User.AddTotalGold(-95);
        Click(Office + "GoldHireButton");
        Assert.Equal(Localized("Office_Gold_Nomoney"), Text(Popup + "Message"));
        Click(Popup + "Check");

        Boot.User.AddTotalGold(95);
        // After three hires, both the gold and the ad button answer with the no-slot popup, and
        // the count stays at 3.
        Hire(3);
        Click(Office + "GoldHireButton");
        Assert.Equal(Localized("Office_Gold_Noslot"), Text(Popup + "Message"));
        Click(Popup + "Check");
        Click(Office + "AdHireButton");
        Assert.Equal(Localized("Office_Gold_Noslot"), Text(Popup + "Message"));
        Assert.Equal(3, Boot.User.GetAllPartTimerCount());
    }

    [Fact]
    public void HireByAdAddsAPartTimerAndTheButtonWaitsOutItsCooldown()
    {
        OpenOffice();
        Click(Office + "AdHireButton");
        UnityHost.Advance(3f);
        Click(Popup + "Check");
        UnityHost.Advance(0.5f);
        Assert.Equal(1, Boot.User.GetAllPartTimerCount());
        // After an ad hire the button shows a countdown starting with 00:0. A click on it gets a
        // text reply instead of the empty success reply.
        Assert.StartsWith("00:0", Text(Office + "AdHireButton/AdPanel/Text"));
        Assert.NotEqual("", Boot.Do("click " + Office + "AdHireButton"));

        // Moving officeAdsTime back 5 minutes ends the cooldown. One advance later the AdPanel
        // overlay is hidden and Click succeeds again.
        Boot.User.officeAdsTime = Boot.User.officeAdsTime.AddMinutes(-5);
        UnityHost.Advance(0.5f);
        Assert.False(Find(Office + "AdHireButton/AdPanel").activeSelf);
        Click(Office + "AdHireButton");
    }

    [Fact]
    public void ScreenOpensFromTheOfficeAndFromARoomAndCloseReturnsThere()
    {
        OpenOffice();
        Hire(1);
        // Upgrading room 2 makes floor 2 the highest floor bought, which is the floor the office
        // entry opens on.
        Boot.User.GetRoomData(2).Upgrade(1);
        Click(Office + "PartTimerListButton");
        Assert.False(Find(Office).activeSelf);
        Assert.Equal("민수", Text(List + "(0)/PTName_Text"));
        // The panel's PartTimerSetting is the same object GameManager holds, so currentRoom can be
        // read through GameManager.
        Assert.Same(Find(Panel).GetComponent<PartTimerSetting>(), GenericSingleton<GameManager>.instance.partTimerSetting);
        // from the office the screen shows the highest floor bought: a drop on its slot places there
        Assert.Equal("", Boot.Log(() => Boot.Do("drag " + List + "(0)/EmptySlot 300 1400")));
        Assert.Equal(2, Boot.User.GetAllPartTimerDatas().Values.Single().floor);
        Click(Panel + "CloseButton");
        Assert.True(Find(Office).activeSelf);

        Click("Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Home");
        // Opening from a room's PTList_Btn binds that room as currentRoom and hides the GamePanel.
        // Close then restores whichever screen the panel was opened from.
        Click(Room + "1/frame/Open/Floor_Info/PTList_Btn");
        Assert.False(Find("Canvas_GameMain/GamePanel").activeSelf);
        Assert.Same(Boot.User.GetRoomData(1), GenericSingleton<GameManager>.instance.partTimerSetting.currentRoom);
        // a slot without a part-timer dragged out only springs back
        Assert.Equal("", Boot.Log(() => Boot.Do("drag " + Panel + "Deployed Pannel/ParttimerBox/PTSlot_2 0 -400")));
        Click(Panel + "CloseButton");
        Assert.True(Find("Canvas_GameMain/GamePanel").activeSelf);
    }

    [Fact]
    public void PlacesBySelectionOrDragTakesFromAnotherFloorAndDragsOut()
    {
        OpenOffice();
        Hire(1);
        PartTimerData pt = Boot.User.GetAllPartTimerDatas().Values.Single();
        Click("Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Home");
        Boot.User.GetRoomData(2).Upgrade(1);
        UnityHost.Advance(0.5f);

        // Picking a list entry and then a slot places the part-timer on the open room's floor, and
        // its list row then shows a 2F badge.
        OpenRoom(2);
        Click(List + "(0)");
        Click(Slot);
        Assert.Equal(2, pt.floor);
        Assert.Equal("2F", Text(List + "(0)/EmptySlot/ItUse/Text"));
        Click(Panel + "CloseButton");

        // On floor 1, picking the slot first and then the entry also places the part-timer, and
        // takes it off floor 2, leaving that room's slot 0 empty.
        OpenRoom(1);
        Click(Slot);
        Click(List + "(0)");
        Assert.Equal(1, pt.floor);
        Assert.True(Boot.User.GetRoomData(2).partTimerDatas[0].isEmpty);
        // Dragging the filled slot 400 down removes the part-timer: floor 0 means not placed, and
        // the slot's character image is hidden.
        Assert.Equal("", Boot.Do("drag " + Slot + " 0 -400"));
        Assert.Equal(0, pt.floor);
        Assert.False(Find(Slot + "/MaskImage/Character_IMG").activeSelf);
        // Dragging the list entry up onto the slot area puts the same object back into slot 0 of
        // room 1.
        Assert.Equal("", Boot.Do("drag " + List + "(0)/EmptySlot 300 1400"));
        Assert.Same(pt, Boot.User.GetRoomData(1).partTimerDatas[0]);
        Assert.True(Find(Slot + "/MaskImage/Character_IMG").activeSelf);
    }

    [Fact]
    public void DetailComposesASameTypePartTimerWithTheLevelUpPopupAndFiresOne()
    {
        string device = Boot.NewDevice();
        OpenOffice(device);
        // Two of type 1 (민수) at levels 1 and 2, and one of type 2 (지영).
        Add(1, 1, "a"); Add(1, 2, "b"); Add(2, 1, "c");
        Click(Office + "PartTimerListButton");
        // A row's TrashButton opens that part-timer's detail panel. Here it is a, the level-1 민수,
        // since a is the one left after composing.
        Click(List + "(0)/TrashButton");
        UnityHost.Advance(0.1f);
        Assert.Equal("민수", Text(Detail + "partTimerName"));
        Assert.Equal("15.0 초", Text(Detail + "orderProcessingFrequency"));
        Click(Detail + "TabButtonsPanel/Button3");
        // The reinforce tab lists only other part-timers of the same type: one row, b at level 2,
        // with the second row inactive.
        Assert.Equal("2", Text(Detail + "ScrollView_Reinforce/Viewport/Content/PartTimerUI_ReinforceListSlot (0)/Text/Text_PTLevel"));
        Assert.False(Find(Detail + "ScrollView_Reinforce/Viewport/Content/PartTimerUI_ReinforceListSlot (1)").activeSelf);
        // Composing b into a, after the Ok confirmation and the 3 s effect, brings a to level 2
        // and removes b.
        Click(Detail + "ScrollView_Reinforce/Viewport/Content/PartTimerUI_ReinforceListSlot (0)/TrashButton");
        Click(Popup + "Ok");
        UnityHost.Advance(3f);
        Assert.Equal(Localized("Popup_CrewLevel_Title"), Text(Popup + "Title"));
        Click(Popup + "Check");
        Assert.Equal("2", Text(Detail + "levelText"));
        Assert.Equal(new[] { "a", "c" }, Boot.User.GetAllPartTimerDatas().Keys.OrderBy(k => k).ToArray());

        Click(Detail + "FiredButton");
        // The fire confirmation shows the name with its level. Ok deletes the part-timer, closes
        // the detail panel and counts it in totalFiredPartTimerCount.
        Assert.Equal("민수 Lv.2", Text(Panel + "FiredPanel/Text"));
        Click(Panel + "FiredPanel/OkButton");
        Assert.False(Find(Panel + "DetailPanel").activeSelf);
        Assert.Equal(new[] { "c" }, Boot.User.GetAllPartTimerDatas().Keys.ToArray());
        Assert.Equal(1, Boot.User.totalFiredPartTimerCount);
        Assert.Equal("지영", Text(List + "(0)/PTName_Text"));

        Click(List + "(0)/TrashButton");                            // the last one fired: the next start still loads
        Click(Detail + "FiredButton");
        Click(Panel + "FiredPanel/OkButton");
        UnityHost.Advance(31f);
        Boot.Start(device);
        Assert.True(GenericSingleton<GameManager>.instance.gameMainFlag);
        // With every part-timer fired, the loaded collection is null rather than empty. Adding one
        // again writes its key to the play prefs entry partTimerDataKeys.
        Assert.Null(Boot.User.GetAllPartTimerDatas());
        Add(1, 1, "d");
        Assert.Equal("d", CloudPlayerPrefs.GetString("play", "partTimerDataKeys"));
    }

    [Fact]
    public void PlacedPartTimerWorksOrdersLevelsUpWithThePopupAndItsTipRaisesOrderPay()
    {
        OpenOffice();
        RoomData room = Boot.User.GetRoomData(1);
        BigInteger pay = room.orderSilverOutput;
        PartTimerData pt = Add(1, 1, "a");
        // The pay is read before the part-timer exists, so the rise comes from placing it in slot
        // 0.
        room.AddPartTimer(0, pt);
        Assert.True(room.orderSilverOutput > pay);

        pt.orderProcessingFrequency = 1e-6f; // 15 s of real time -> every work tick
        // Eight queued orders, and the expected end state is 3 orders left, so 5 are worked within
        // the 2 seconds.
        room.currentOrderCount = 8;
        UnityHost.Advance(2f);
        Assert.Equal(2, pt.level); // 5 orders, then 14 s again
        Assert.Equal(3, room.currentOrderCount);
        // The level-up popup formats the name 민수 with the new level 2.
        Assert.Equal(string.Format(Localized("Popup_CrewLevel_Description"), "민수", 2), Text(Popup + "Message"));
    }

    [Fact]
    public void PartTimersTheirPlacementAndLevelsSurviveARestart()
    {
        string device = Boot.NewDevice();
        OpenOffice(device);
        Add(1, 3, "a");
        Boot.User.GetRoomData(1).AddPartTimer(0, Add(2, 1, "b"));
        UnityHost.Advance(31f); // autosave

        Boot.Start(device);
        PartTimerData a = Boot.User.GetAllPartTimerDatas()["a"], b = Boot.User.GetAllPartTimerDatas()["b"];
        // a comes back at level 3 with experience 15 and floor 0, since it was never placed. b
        // comes back in room 1 slot 0 as the very object the room holds.
        Assert.Equal(new object[] { 3, 15L, 0 }, new object[] { a.level, a.experience, a.floor });
        Assert.Same(b, Boot.User.GetRoomData(1).partTimerDatas[0]);
    }

    [Fact]
    public void LevelSetsStatsAndExperienceFloorAndWorkPaysMoreOnHigherFloors()
    {
        Boot.Start();
        PartTimerData pt = new PartTimerData(1, "a");
        pt.SetLevel(3);
        Assert.Equal(new object[] { 15L, 234, 14, 13f }, new object[] { pt.experience, pt.agility, pt.charm, pt.orderProcessingFrequency });
        // Placed on floor 6, slot 0, a single DoWork raises experience from the 15 of level 3 to
        // 17.
        pt.PlaceInSlots(6, 0, false);
        pt.DoWork();
        Assert.Equal(17L, pt.experience);
    }

    [Fact]
    public void ComposeTakesOnlySameTypeJumpsLevelsAndStopsAtTheMaximum()
    {
        Boot.Start();
        PartTimerData pt = Add(1, 1, "a");
        // A type-2 part-timer is refused and stays in the inventory. A same-type level-4 one is
        // accepted, and level 1 becomes 4 with experience 30.
        Assert.False(pt.ComposeOtherPartTimer(new[] { Add(2, 4, "b") }.ToList()));
        Assert.True(pt.ComposeOtherPartTimer(new[] { Add(1, 4, "c") }.ToList()));
        Assert.Equal(new object[] { 4, 30L }, new object[] { pt.level, pt.experience });
        // Composing a level 5 gives level 5 with 75 experience. DoWork then returns false and adds
        // nothing, so level 5 is the highest.
        pt.ComposeOtherPartTimer(new[] { Add(1, 5, "d") }.ToList());
        Assert.Equal(new object[] { 5, 75L }, new object[] { pt.level, pt.experience });
        Assert.False(pt.DoWork());
        Assert.Equal(75L, pt.experience);
        // Only a and the refused b remain, because c and d were used up by composing.
        Assert.Equal(new[] { "a", "b" }, Boot.User.GetAllPartTimerDatas().Keys.OrderBy(k => k).ToArray());
    }

    private static void OpenOffice(string device = null)
    {
        Boot.Start(device);
        // Room 1 is bought first, then the office is opened from the bottom bar.
        Click(Room + "1/frame/Cover/BuyButton");
        Click("Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Office");
    }

    private static void OpenRoom(int floor)
    {
        Click(Room + floor + "/frame/Open/Floor_Info/PTList_Btn");
    }

    // number 1: 민수, 2: 지영
    private static PartTimerData Add(int number, int level, string key)
    {
        // The level is set before the part-timer enters the inventory through GameManager. Adding
        // it is what writes its key into the saved key list, as the firing test reads back.
        PartTimerData pt = new PartTimerData(number, key);
        pt.SetLevel(level);
        GenericSingleton<GameManager>.instance.AddPartTimerToInventory(pt);
        return pt;
    }

    private static void Hire(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Reseeding before each hire makes every hire draw the same way.
            Random.InitState(7);
            Click(Office + "GoldHireButton");
            Click(Popup + "Ok");
            // 3.5 s covers the hiring effect, so the result popup's Check is there to click.
            UnityHost.Advance(3.5f);
            Click(Popup + "Check");
        }
    }

    private static void Click(string path)
    {
        // Any non-empty reply from Boot.Do fails the test. The 0.2 s advance lets the click's
        // effects run before the next step.
        Assert.Equal("", Boot.Do("click " + path));
        UnityHost.Advance(0.2f);
    }

    private static GameObject Find(string path)
    {
        // Trailing slashes are trimmed, so prefix constants such as Popup can be passed as they
        // are. The root must be active, but children may be inactive.
        return GameObject.Find(path.Split('/')[0]).transform.Find(path.Substring(path.IndexOf('/') + 1).TrimEnd('/')).gameObject;
    }

    private static string Text(string path)
    {
        // Goes through Find, so inactive labels can be read too.
        return Find(path).GetComponent<Text>().text;
    }

    private static string Localized(string key)
    {
        // Expected texts come from the localization table, so the assertions hold for whichever
        // language it returns.
        return GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(key);
    }
}
