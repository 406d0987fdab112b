/*
 * Drives the home screen's room and plant floors through the host's click command, with UI objects
 * addressed by path, and checks the results in the user data (levels, silver, orders, multipliers)
 * and in the UI (texts, sprites, colours, which panels are active). Each test starts its own game
 * with Boot.Start, so starting amounts are those of a new device. Some tests change user data
 * directly, then call UpdateTotalFreePower or UnityHost.Step so the screen catches up before the
 * next click. Random.InitState before time passes makes order arrivals and rewards repeat from run
 * to run.
 */
using System.Linq;
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Rooms, plants and floors on the home screen (GamePanel): buying, bulk, orders, grades, power, navigation, saving.
public class FloorsTests
{
    /// <summary>
    /// RoomFrame and PlantFrame build on this prefix, and every room or plant is addressed inside
    /// the first panel of its kind.
    /// </summary>
    private const string Panel = "Canvas_GameMain/GamePanel/";
    /// <summary>
    /// Power is the top bar's free-power text, shown with a sign ("+20") once above zero; Bulk is
    /// the button whose Icon text cycles X 1, X 10, X 50.
    /// </summary>
    private const string Power = "Canvas_GameMain/C_TopUIBar/Power/Text", Bulk = "Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_BulkPurchase";
    private const string Up = Panel + "ScrollButtLayout/UpScrollButt", Down = Panel + "ScrollButtLayout/DownScrollButt";

    [Fact]
    public void FloorOneIsBoughtWithStartingSilverAndPowerAndEarnsAtItsFrequency()
    {
        Boot.Start();
        Assert.Equal("10", Text(RoomFrame(1) + "Cover/BuyButton/Coin"));
        Assert.Equal("-10", Text(RoomFrame(1) + "Cover/BuyButton/Power"));
        Click(RoomFrame(1) + "Cover/BuyButton", 0.01f);
        // A new game therefore holds 100 silver (100 - 10 = 90), and power reads 0 because the
        // room used all 10 free power a new game has.
        Assert.Equal("90", Boot.User.totalSilver.ToString());
        Assert.Equal("0", Text(Power));
        Assert.True(Room(1).IsCurrState(RoomStateIndex.Normal));
        Assert.True(Find(RoomFrame(1) + "Open").activeSelf);
        Assert.Equal("1", Text(RoomFrame(1) + "Open/Floor_Info/LevelText"));
        Assert.Equal("20은화 / 2초", Text(RoomFrame(1) + "Open/Income/CoinMakingTime"));
        // 2.1 s covers one payout: 90 + 20 = 110, shown in the top bar.
        UnityHost.Advance(2.1f); // 2초마다 20 은화
        Assert.Equal("110", Text("Canvas_GameMain/C_TopUIBar/Silver/Text"));

        // 2층: 은화는 있지만 여유 전력 0 < 20
        Click(RoomFrame(2) + "Cover/BuyButton");
        // Click asserts an empty reply, so the button did react; the unchanged level and silver
        // show the game itself refusing the purchase.
        Assert.Equal(0, Data(2).level);
        Assert.Equal("110", Boot.User.totalSilver.ToString());
    }

    [Fact]
    public void BulkButtonCyclesAndBuyingAndUpgradingTakeThatManyLevels()
    {
        Boot.Start();
        // Plenty of silver and a plant raised 60 levels leave nothing short; UpdateTotalFreePower
        // recomputes free power after the plant's data was changed directly.
        Boot.User.AddTotalSilver(10000000);
        Boot.User.GetPlantData(1).Upgrade(60);
        Boot.User.UpdateTotalFreePower();
        // A new game starts at X 1, so one click gives X 10, and the buy cost then shows ten
        // levels of power: 10 × 10 = 100.
        Click(Bulk);
        Assert.Equal("X 10", Text(Bulk + "/Icon"));
        Assert.Equal("-100", Text(RoomFrame(1) + "Cover/BuyButton/Power")); // 10층분 전력
        Click(RoomFrame(1) + "Cover/BuyButton", 0.01f);
        Assert.Equal(10, Data(1).level);
        Click(Bulk);
        Assert.Equal("X 50", Text(Bulk + "/Icon"));
        Assert.Equal("-3.50A", Text(RoomFrame(1) + "Open/UpgradeButton/Power"));
        // At X 50 the upgrade goes from 10 to 60; the next Bulk click wraps back to X 1, so the
        // last upgrade adds one level.
        Click(RoomFrame(1) + "Open/UpgradeButton");
        Assert.Equal(60, Data(1).level);
        Click(Bulk);
        Assert.Equal("X 1", Text(Bulk + "/Icon"));
        Click(RoomFrame(1) + "Open/UpgradeButton");
        Assert.Equal(61, Data(1).level);
    }

    [Fact]
    public void OrdersPileUpToTheMaximumThenTheRoomComplainsAndATapPaysAndCalmsIt()
    {
        Boot.Start();
        // The seed fixes when orders arrive; the loop allows at most 120 × 5 s = 600 s for the
        // room to reach its cap of 10.
        Random.InitState(7);
        Click(RoomFrame(1) + "Cover/BuyButton");
        RoomData data = Data(1);
        for (int i = 0; i < 120 && data.currentOrderCount < 10; i++)
        {
            UnityHost.Advance(5f);
        }
        Assert.Equal(10, data.currentOrderCount);
        Assert.True(Room(1).IsCurrState(RoomStateIndex.Complain));
        Assert.Equal(10f, Find(RoomFrame(1) + "Open/Order_Btn/OrderSlider").GetComponent<Slider>().value);
        // One Crap_Image per pending order is active; the path swaps the frame segment for
        // Inside_State, a sibling of frame under Room_1.
        Assert.Equal(10, Enumerable.Range(1, 10).Count(i => Find(RoomFrame(1).Replace("frame", "Inside_State/Crap_Image_" + i)).activeSelf));

        string before = Wallet();
        // Silver, idea and gold are compared together because the reward may come in any of the
        // three.
        Click(RoomFrame(1) + "Open/Order_Btn");
        Assert.Equal(9, data.currentOrderCount);
        Assert.NotEqual(before, Wallet());
        Assert.True(Room(1).IsCurrState(RoomStateIndex.Normal));
    }

    [Fact]
    public void OrderRewardsFollowTheConstantWeights()
    {
        Boot.Start();
        Click(RoomFrame(1) + "Cover/BuyButton", 0.01f);
        Random.InitState(1);
        RoomData data = Data(1);
        BigInteger idea = Boot.User.totalIdea, gold = Boot.User.totalGold;
        for (int i = 0; i < 400; i++)
        {
            // Resetting the count to 1 before each OnOrderClick gives every call one order to pay
            // without waiting for arrivals; the ranges leave room around the expected counts for
            // the seeded draws.
            data.currentOrderCount = 1;
            Room(1).OnOrderClick();
        }
        int ideas = (int)(Boot.User.totalIdea - idea), golds = (int)(Boot.User.totalGold - gold);
        Assert.InRange(ideas, 40, 80); // 0.15 * 400 = 60
        Assert.InRange(golds, 8, 32); // 0.05 * 400 = 20
    }

    [Fact]
    public void GradesChangeImageStarsAndColourAndAFullSectionChangesMultiplierAndSkin()
    {
        Boot.Start();
        // Plant power and 10^11 silver make every upgrade affordable; floor 1 sits at 9 so one
        // upgrade reaches 10, and floors 2–6 sit at 15.
        Boot.User.GetPlantData(1).Upgrade(60);
        Boot.User.AddTotalSilver(BigInteger.Parse("100000000000"));
        for (int f = 1; f <= 6; f++)
        {
            Data(f).Upgrade(f == 1 ? 9 : 15);
        }
        Boot.User.UpdateTotalFreePower();
        // One frame lets the buttons reflect the data set directly above.
        UnityHost.Step();
        Click(RoomFrame(1) + "Open/UpgradeButton"); // 10: 1등급 별 2개
        Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(i => Find(RoomFrame(1) + "Open/Floor_Info/Stars/Star_" + i).activeSelf));
        // X 1 to X 10, so the next upgrade takes floor 1 from 10 to 20.
        Click(Bulk);
        Click(RoomFrame(1) + "Open/UpgradeButton"); // 20: 2등급 별 1개
        RoomData data = Data(1);
        Assert.Equal(2, data.grade);
        Assert.Equal("FloorPanel_2", Find(RoomFrame(1) + "Open/Floor_Info/GradeImage").GetComponent<Image>().sprite.name);
        Assert.Equal((Color)new Color32(200, 210, 220, 255), Find(RoomFrame(1) + "Open/Floor_Info/FloorText").GetComponent<Text>().color);
        // With floor 1 at 20 and floors 2–6 at 15, floors 1 through 6 share multiplier 2 and floor
        // 6 shows the silver skin, while floor 7, outside that group, keeps 1.
        Assert.Equal(2, data.silverIncomeMultiply);
        Assert.Equal(2, Data(6).silverIncomeMultiply);
        // TrimEnd drops RoomFrame's trailing slash, giving the frame object itself.
        Assert.Equal("Roomside_Silver", Find(RoomFrame(6).TrimEnd('/')).GetComponent<Image>().sprite.name);
        Assert.Equal(1, Data(7).silverIncomeMultiply);
    }

    [Fact]
    public void PlantsRaisePowerThatRoomsCanUse()
    {
        Boot.Start();
        Underground();
        Click(PlantFrame(1) + "Cover/BuyButton", 0.01f); // 은화 50, +10 전력
        // A new game's 10 free power plus the plant's 10 gives +20.
        Assert.Equal("+20", Text(Power));
        Assert.Equal("+10전력", Text(PlantFrame(1) + "Open/PowerText"));
        Click(PlantFrame(1) + "Open/UpgradeButton"); // 57 은화 없음
        // 100 starting silver minus the plant's 50 leaves 50, below the 57 the upgrade needs, so
        // the level stays 1.
        Assert.Equal(1, Boot.User.GetPlantData(1).level);
        Boot.User.AddTotalSilver(100);
        Click(PlantFrame(1) + "Open/UpgradeButton");
        Assert.Equal("+30", Text(Power));
        // The underground button toggles, so this second call returns to the room floors.
        Underground();
        Click(RoomFrame(1) + "Cover/BuyButton", 0.01f);
        Click(RoomFrame(1) + "Open/UpgradeButton");
        Assert.Equal(2, Data(1).level);
        // Two plant levels give 20 on top of the base 10, so 30; each of the room's two levels
        // takes 10, leaving 10.
        Assert.Equal("+10", Text(Power));
    }

    [Fact]
    public void UpAndDownScrollThenMoveFloorsThroughTheCurtainAsFarAsBoughtAndRoofsAllow()
    {
        Boot.Start();
        for (int f = 1; f <= 6; f++)
        {
            Data(f).Upgrade(1);
        }
        // The first Up only scrolls Floor_1's list to its top; a second Up is what tries to change
        // panels.
        Click(Up, 0.5f);
        Assert.True(Find(Panel + "Floor_1/Scroll").GetComponent<ScrollRect>().verticalNormalizedPosition > 0.99f);
        Click(Up, 1f); // 인지도 1: 1구역 지붕이 막음
        Assert.True(Shown("Floor_1"));

        Boot.User.AddTotalKnowhow(8); // 인지도 5: 지붕이 2구역 위로
        // UpdateActiveOfFloors is called so the roofs are recomputed from the new value before
        // they are checked.
        GenericSingleton<GameManager>.instance.gamePanelMenu.UpdateActiveOfFloors();
        Assert.False(Find(Panel + "Floor_1/Scroll/Panel/Roof").activeSelf);
        Assert.True(Find(Panel + "Floor_2/Scroll/Panel/Roof").activeSelf);
        Click(Up, 1f);
        Assert.True(Shown("Floor_2"));
        Assert.False(Shown("Floor_1"));
        // As on Floor_1: one Up reaches the panel's top, the next tries the following panel.
        Click(Up, 0.5f);
        Click(Up, 1f); // 12층은 사지 않음
        Assert.True(Shown("Floor_2"));

        // Down repeats the same two steps in the other direction.
        Click(Down, 0.5f);
        Click(Down, 1f);
        Assert.True(Shown("Floor_1"));
        Assert.False(Shown("Floor_2"));
    }

    [Fact]
    public void GroundButtonSwapsToPlantsAndBackWithTheirMusic()
    {
        Boot.Start();
        GameSetting setting = GenericSingleton<GameSetting>.instance;
        // The same button goes underground and back; its label and the BGMPlayer clip tell which
        // side is shown.
        const string button = Panel + "ScrollButtLayout/DownFloorOnButt";
        Assert.Equal("지하로", Text(button + "/Text"));
        Click(button, 1f);
        Assert.True(Shown("UnderFloor_1"));
        Assert.False(Shown("Floor_1"));
        Assert.Equal("지상으로", Text(button + "/Text"));
        Assert.Same(setting.bgmPlantFloor, GenericSingleton<BGMPlayer>.instance.Clip);
        Click(button, 1f);
        Assert.True(Shown("Floor_1"));
        Assert.False(Shown("UnderFloor_1"));
        Assert.Same(setting.bgmRoomFloor, GenericSingleton<BGMPlayer>.instance.Clip);

        // B1~B3 을 모두 사야 B4~B6 패널로
        Underground();
        // Two Downs: scroll to the bottom of UnderFloor_1, then try to go further.
        Click(Down, 0.5f);
        Click(Down, 1f);
        Assert.False(Shown("UnderFloor_2"));
        // Plants 2 and 3 get a level through their data, with no purchase.
        Boot.User.GetPlantData(2).Upgrade(1);
        Boot.User.GetPlantData(3).Upgrade(1);
        Click(Down, 1f);
        Assert.True(Shown("UnderFloor_2"));
        Assert.False(Shown("UnderFloor_1"));
    }

    [Fact]
    public void UpgradeButtonsSwitchOffWhatCannotBeBought()
    {
        Boot.Start();
        // The enabled flag of a BuyButton's Image is what marks a floor as buyable now.
        Assert.True(Buy(RoomFrame(1)).enabled);
        Assert.False(Buy(RoomFrame(2)).enabled); // 1층 다음에만
        Click(RoomFrame(1) + "Cover/BuyButton", 0.01f);
        Assert.False(Buy(RoomFrame(2)).enabled); // 전력 0 < 20
        // Floor 2's power cost text turns red while power is short.
        Assert.Equal((Color)new Color32(255, 0, 0, 255), Find(RoomFrame(2) + "Cover/BuyButton/Power").GetComponent<Text>().color);
        Boot.User.AddTotalSilver(1000);
        // Silver, ten plant levels, recomputed free power and one frame make floor 2 buyable.
        Boot.User.GetPlantData(1).Upgrade(10);
        Boot.User.UpdateTotalFreePower();
        UnityHost.Step();
        Assert.True(Buy(RoomFrame(2)).enabled);
        Assert.False(Buy(RoomFrame(3)).enabled); // 2층 다음에만
        // The click still gets an empty reply, so level 0 shows the game refusing a floor bought
        // out of order.
        Click(RoomFrame(3) + "Cover/BuyButton");
        Assert.Equal(0, Data(3).level);

        Underground();
        Assert.True(Buy(PlantFrame(2)).enabled);
        Assert.False(Buy(PlantFrame(3)).enabled); // 1800 은화 없음
        Click(PlantFrame(2) + "Cover/BuyButton", 0.01f);
        Assert.True(Plant(2).IsCurrState(PlantStateIndex.Normal));
    }

    [Fact]
    public void LevelsAndOrdersSurviveARestart()
    {
        // Both starts share one device folder, so the second start reads what the first saved.
        string device = Boot.NewDevice();
        Boot.Start(device);
        Underground();
        Click(PlantFrame(1) + "Cover/BuyButton");
        Underground();
        Click(RoomFrame(1) + "Cover/BuyButton");
        // Seeded 30 s of play gives some orders but not the full 10.
        Random.InitState(3);
        UnityHost.Advance(30f);
        Boot.Do("key Escape"); // 저장하고 종료
        UnityHost.Advance(0.5f);
        Transform popup = GenericSingleton<GameManager>.instance.commonPopupPanel.transform;
        // The popup's path is built from its parent's and its own name; Ok confirms saving and
        // quitting, which QuitRequested then shows.
        Click(popup.parent.name + "/" + popup.name + "/CommonPopup/Contents/Ok", 0.5f);
        Assert.True(UnityHost.QuitRequested);
        // Read after quitting, this is the count the save must hold.
        int orders = Data(1).currentOrderCount;
        Assert.InRange(orders, 1, 9);

        Boot.Start(device);
        Assert.Equal(1, Data(1).level);
        Assert.Equal(orders, Data(1).currentOrderCount);
        Assert.Equal(1, Boot.User.GetPlantData(1).level);
        // The loaded count also reaches the order slider.
        Assert.Equal(orders, Find(RoomFrame(1) + "Open/Order_Btn/OrderSlider").GetComponent<Slider>().value);
    }

    private static bool Shown(string floorPanel)
    {
        // activeSelf is only the panel's own flag, not whether its parents are active.
        return Find(Panel + floorPanel).activeSelf;
    }

    private static void Underground()
    {
        Click(Panel + "ScrollButtLayout/DownFloorOnButt", 1f);
    }

    private static string RoomFrame(int floor)
    {
        // The path ends with a slash so callers append a child path directly.
        return Panel + "Floor_1/Scroll/Panel/Room_" + floor + "/frame/";
    }

    private static string PlantFrame(int floor)
    {
        // Plants follow the same pattern under UnderFloor_1, named Plant_B plus the floor number.
        return Panel + "UnderFloor_1/Scroll/Panel/Plant_B" + floor + "/frame/";
    }

    private static Image Buy(string frame)
    {
        return Find(frame + "Cover/BuyButton").GetComponent<Image>();
    }

    private static Plant Plant(int floor)
    {
        // First throws if no plant has that floor.
        return GenericSingleton<GameManager>.instance.plants.First(plant => plant.floor == floor);
    }

    private static RoomData Data(int floor)
    {
        return Boot.User.GetRoomData(floor);
    }

    private static Room Room(int floor)
    {
        // First throws if no room has that floor.
        return GenericSingleton<GameManager>.instance.rooms.First(room => room.floor == floor);
    }

    private static void Click(string path, float wait = 0)
    {
        // An empty reply means the click reached at least one handler that does something; "is not
        // active", "is not interactable" or "nothing to click on" fails the test here.
        Assert.Equal("", Boot.Do("click " + path));
        // Then lets the given game time pass so the screen reacts before the next assert.
        UnityHost.Advance(wait);
    }

    private static GameObject Find(string path)
    {
        // GameObject.Find resolves only the first name and Transform.Find the rest, which reaches
        // the inactive panels Shown asserts on; a path without a slash makes IndexOf return -1 and
        // Substring throw.
        int slash = path.IndexOf('/');
        GameObject root = GameObject.Find(path.Substring(0, slash));
        return root.transform.Find(path.Substring(slash + 1)).gameObject;
    }

    private static string Wallet()
    {
        // One string, so a change in any of the three amounts makes it differ.
        return Boot.User.totalSilver + "/" + Boot.User.totalIdea + "/" + Boot.User.totalGold;
    }

    private static string Text(string path)
    {
        // An object without a Text gets null from GetComponent, and reading text then throws.
        return Find(path).GetComponent<Text>().text;
    }
}
