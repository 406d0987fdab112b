using System.Linq;
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Rooms, plants and floors on the home screen (GamePanel): buying, bulk, orders, grades, power, navigation, saving.
public class FloorsTests
{
    private const string Panel = "Canvas_GameMain/GamePanel/";
    private const string Room1 = Panel + "Floor_1/Scroll/Panel/Room_1/frame/";
    private const string Plant1 = Panel + "UnderFloor_1/Scroll/Panel/Plant_B1/frame/";

    [Fact]
    public void FloorOneIsBoughtWithStartingSilverAndPowerAndEarnsAtItsFrequency()
    {
        Boot.Start();
        Assert.Equal("10", Text(Room1 + "Cover/BuyButton/Coin"));
        Assert.Equal("-10", Text(Room1 + "Cover/BuyButton/Power"));
        Click(Room1 + "Cover/BuyButton");
        Assert.Equal("90", Boot.User.totalSilver.ToString());
        Assert.Equal("0", Text("Canvas_GameMain/C_TopUIBar/Power/Text"));
        UnityHost.Step();
        Assert.True(Room(1).IsCurrState(RoomStateIndex.Normal));
        Assert.True(Find(Room1 + "Open").activeSelf);
        Assert.False(Find(Room1 + "Cover").activeSelf);
        Assert.Equal("1", Text(Room1 + "Open/Floor_Info/LevelText"));
        Assert.Equal("20은화 / 2초", Text(Room1 + "Open/Income/CoinMakingTime"));
        UnityHost.Advance(2.1f);                                   // 2초마다 20 은화
        Assert.Equal("110", Text("Canvas_GameMain/C_TopUIBar/Silver/Text"));

        // 2층: 은화 50은 있지만 여유 전력 0 < 20 -> 아무 변화 없음
        Click(Panel + "Floor_1/Scroll/Panel/Room_2/frame/Cover/BuyButton");
        Assert.Equal(0, Boot.User.GetRoomData(2).level);
        Assert.Equal("110", Boot.User.totalSilver.ToString());
    }

    [Fact]
    public void BulkButtonCyclesAndBuyingAndUpgradingTakeThatManyLevels()
    {
        Boot.Start();
        Boot.User.AddTotalSilver(10000000);
        Boot.User.GetPlantData(1).Upgrade(60);
        Boot.User.UpdateTotalFreePower();
        const string bulk = "Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_BulkPurchase";
        Click(bulk);
        Assert.Equal("X 10", Text(bulk + "/Icon"));
        Assert.Equal("-100", Text(Room1 + "Cover/BuyButton/Power"));  // 10층분 전력
        Click(Room1 + "Cover/BuyButton");
        UnityHost.Step();
        Assert.Equal(10, Boot.User.GetRoomData(1).level);
        Click(bulk);
        Assert.Equal("X 50", Text(bulk + "/Icon"));
        GameSetting g = GenericSingleton<GameSetting>.instance;
        Assert.Equal(Boot.User.GetRoomData(1).upgradeSilverCostx50.ToString(g.symbolOfNumbers, g.radixCount, g.displaySymbolCount, g.fractionalPartCount),
            Text(Room1 + "Open/UpgradeButton/Coin"));
        Click(Room1 + "Open/UpgradeButton");
        Assert.Equal(60, Boot.User.GetRoomData(1).level);
        Click(bulk);
        Assert.Equal("X 1", Text(bulk + "/Icon"));
        Click(Room1 + "Open/UpgradeButton");
        Assert.Equal(61, Boot.User.GetRoomData(1).level);
    }

    [Fact]
    public void OrdersPileUpToTheMaximumThenTheRoomComplainsAndATapPaysAndCalmsIt()
    {
        Boot.Start();
        Random.InitState(7);
        Click(Room1 + "Cover/BuyButton");
        RoomData data = Boot.User.GetRoomData(1);
        for (int i = 0; i < 120 && data.currentOrderCount < 10; i++)
        {
            UnityHost.Advance(5f);
        }
        Assert.Equal(10, data.currentOrderCount);
        Assert.True(Room(1).IsCurrState(RoomStateIndex.Complain));
        Assert.Equal(10f, Find(Room1 + "Open/Order_Btn/OrderSlider").GetComponent<Slider>().value);
        Assert.Equal(10, Enumerable.Range(1, 10).Count(i => Find(Panel + "Floor_1/Scroll/Panel/Room_1/Inside_State/Crap_Image_" + i).activeSelf));

        string before = Boot.User.totalSilver + "/" + Boot.User.totalIdea + "/" + Boot.User.totalGold;
        Click(Room1 + "Open/Order_Btn");
        Assert.Equal(9, data.currentOrderCount);
        Assert.NotEqual(before, Boot.User.totalSilver + "/" + Boot.User.totalIdea + "/" + Boot.User.totalGold);
        Assert.True(Room(1).IsCurrState(RoomStateIndex.Normal));
    }

    [Fact]
    public void OrderRewardsFollowTheConstantWeights()
    {
        Boot.Start();
        Click(Room1 + "Cover/BuyButton");
        UnityHost.Step();
        Random.InitState(1);
        RoomData data = Boot.User.GetRoomData(1);
        BigInteger idea = Boot.User.totalIdea, gold = Boot.User.totalGold;
        for (int i = 0; i < 400; i++)
        {
            data.currentOrderCount = 1;
            Room(1).OnOrderClick();
        }
        int ideas = (int)(Boot.User.totalIdea - idea), golds = (int)(Boot.User.totalGold - gold);
        Assert.InRange(ideas, 40, 80);                            // 0.15 * 400 = 60
        Assert.InRange(golds, 8, 32);                             // 0.05 * 400 = 20
    }

    [Fact]
    public void GradesChangeImageStarsAndColourAndAFullSectionChangesMultiplierAndSkin()
    {
        Boot.Start();
        Boot.User.GetPlantData(1).Upgrade(60);
        Boot.User.AddTotalSilver(BigInteger.Parse("100000000000"));
        for (int f = 1; f <= 6; f++)
        {
            Boot.User.GetRoomData(f).Upgrade(f == 1 ? 9 : 15);
        }
        Boot.User.UpdateTotalFreePower();
        UnityHost.Step();
        Click(Room1 + "Open/UpgradeButton");                       // 10: 1등급 별 2개
        Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(i => Find(Room1 + "Open/Floor_Info/Stars/Star_" + i).activeSelf));
        Click("Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_BulkPurchase");
        Click(Room1 + "Open/UpgradeButton");                       // 20: 2등급 별 1개
        RoomData data = Boot.User.GetRoomData(1);
        Assert.Equal(2, data.grade);
        Assert.Equal(1, data.star);
        Assert.Equal("FloorPanel_2", Find(Room1 + "Open/Floor_Info/GradeImage").GetComponent<Image>().sprite.name);
        Assert.Equal((Color)new Color32(200, 210, 220, 255), Find(Room1 + "Open/Floor_Info/FloorText").GetComponent<Text>().color);
        Assert.Equal(2, data.silverIncomeMultiply);
        Assert.Equal(2, Boot.User.GetRoomData(6).silverIncomeMultiply);
        Assert.Equal("Roomside_Silver", Find(Panel + "Floor_1/Scroll/Panel/Room_6/frame").GetComponent<Image>().sprite.name);
        Assert.Equal(1, Boot.User.GetRoomData(7).silverIncomeMultiply);
    }

    [Fact]
    public void PlantsRaisePowerThatRoomsCanUse()
    {
        Boot.Start();
        Underground();
        Click(Plant1 + "Cover/BuyButton");                         // 은화 50, +10 전력
        Assert.Equal("+20", Text("Canvas_GameMain/C_TopUIBar/Power/Text"));
        UnityHost.Step();
        Assert.Equal("+10전력", Text(Plant1 + "Open/PowerText"));
        Click(Plant1 + "Open/UpgradeButton");                       // 57 은화 없음
        Assert.Equal(1, Boot.User.GetPlantData(1).level);
        Boot.User.AddTotalSilver(100);
        Click(Plant1 + "Open/UpgradeButton");
        Assert.Equal("+30", Text("Canvas_GameMain/C_TopUIBar/Power/Text"));
        Underground();
        Click(Room1 + "Cover/BuyButton");
        UnityHost.Step();
        Click(Room1 + "Open/UpgradeButton");
        Assert.Equal(2, Boot.User.GetRoomData(1).level);
        Assert.Equal("+10", Text("Canvas_GameMain/C_TopUIBar/Power/Text"));
    }

    [Fact]
    public void UpAndDownScrollThenMoveFloorsThroughTheCurtainAsFarAsBoughtAndRoofsAllow()
    {
        Boot.Start();
        for (int f = 1; f <= 6; f++)
        {
            Boot.User.GetRoomData(f).Upgrade(1);
        }
        const string up = Panel + "ScrollButtLayout/UpScrollButt", down = Panel + "ScrollButtLayout/DownScrollButt";
        Click(up);
        UnityHost.Advance(0.5f);
        Assert.True(Find(Panel + "Floor_1/Scroll").GetComponent<ScrollRect>().verticalNormalizedPosition > 0.99f);
        Click(up);                                                 // 인지도 1: 1구역 지붕이 막음
        UnityHost.Advance(1f);
        Assert.True(Find(Panel + "Floor_1").activeSelf);

        Boot.User.AddTotalKnowhow(8);                               // 인지도 5: 지붕이 2구역 위로
        GenericSingleton<GameManager>.instance.gamePanelMenu.UpdateActiveOfFloors();
        Assert.False(Find(Panel + "Floor_1/Scroll/Panel/Roof").activeSelf);
        Assert.True(Find(Panel + "Floor_2/Scroll/Panel/Roof").activeSelf);
        Click(up);
        UnityHost.Advance(1f);
        Assert.True(Find(Panel + "Floor_2").activeSelf);
        Assert.False(Find(Panel + "Floor_1").activeSelf);
        Click(up);
        UnityHost.Advance(0.5f);
        Click(up);                                                 // 12층은 사지 않음
        UnityHost.Advance(1f);
        Assert.True(Find(Panel + "Floor_2").activeSelf);

        Click(down);
        UnityHost.Advance(0.5f);
        Click(down);
        UnityHost.Advance(1f);
        Assert.True(Find(Panel + "Floor_1").activeSelf);
        Assert.False(Find(Panel + "Floor_2").activeSelf);
    }

    [Fact]
    public void GroundButtonSwapsToPlantsAndBackWithTheirMusic()
    {
        Boot.Start();
        GameSetting setting = GenericSingleton<GameSetting>.instance;
        const string button = Panel + "ScrollButtLayout/DownFloorOnButt";
        Assert.Equal("지하로", Text(button + "/Text"));
        Click(button);
        UnityHost.Advance(1f);
        Assert.True(Find(Panel + "UnderFloor_1").activeSelf);
        Assert.False(Find(Panel + "Floor_1").activeSelf);
        Assert.Equal("지상으로", Text(button + "/Text"));
        Assert.Same(setting.bgmPlantFloor, GenericSingleton<BGMPlayer>.instance.Clip);
        Click(button);
        UnityHost.Advance(1f);
        Assert.True(Find(Panel + "Floor_1").activeSelf);
        Assert.False(Find(Panel + "UnderFloor_1").activeSelf);
        Assert.Same(setting.bgmRoomFloor, GenericSingleton<BGMPlayer>.instance.Clip);

        // 지하 B1~B3 을 모두 사야 B4~B6 패널로 내려감
        Underground();
        const string down = Panel + "ScrollButtLayout/DownScrollButt";
        Click(down);
        UnityHost.Advance(0.5f);
        Click(down);
        UnityHost.Advance(1f);
        Assert.False(Find(Panel + "UnderFloor_2").activeSelf);
        Boot.User.GetPlantData(2).Upgrade(1);
        Boot.User.GetPlantData(3).Upgrade(1);
        Click(down);
        UnityHost.Advance(1f);
        Assert.True(Find(Panel + "UnderFloor_2").activeSelf);
        Assert.False(Find(Panel + "UnderFloor_1").activeSelf);
    }

    [Fact]
    public void UpgradeButtonsSwitchOffWhatCannotBeBought()
    {
        Boot.Start();
        Assert.True(BuyImage(Room1).enabled);
        Assert.False(BuyImage(Panel + "Floor_1/Scroll/Panel/Room_2/frame/").enabled);      // 1층 다음에만
        Click(Room1 + "Cover/BuyButton");
        UnityHost.Step();
        Assert.False(BuyImage(Panel + "Floor_1/Scroll/Panel/Room_2/frame/").enabled);      // 전력 0 < 20
        Assert.Equal((Color)new Color32(255, 0, 0, 255), Find(Panel + "Floor_1/Scroll/Panel/Room_2/frame/Cover/BuyButton/Power").GetComponent<Text>().color);
        Boot.User.AddTotalSilver(1000);
        Boot.User.GetPlantData(1).Upgrade(10);
        Boot.User.UpdateTotalFreePower();
        UnityHost.Step();
        Assert.True(BuyImage(Panel + "Floor_1/Scroll/Panel/Room_2/frame/").enabled);
        Assert.False(BuyImage(Panel + "Floor_1/Scroll/Panel/Room_3/frame/").enabled);      // 2층 다음에만
        Click(Panel + "Floor_1/Scroll/Panel/Room_3/frame/Cover/BuyButton");
        Assert.Equal(0, Boot.User.GetRoomData(3).level);

        Underground();
        Assert.True(BuyImage(Panel + "UnderFloor_1/Scroll/Panel/Plant_B2/frame/").enabled);
        Assert.False(BuyImage(Panel + "UnderFloor_1/Scroll/Panel/Plant_B3/frame/").enabled); // 1800 은화 없음
        Click(Panel + "UnderFloor_1/Scroll/Panel/Plant_B2/frame/Cover/BuyButton");
        UnityHost.Step();
        Assert.True(Plant(2).IsCurrState(PlantStateIndex.Normal));
    }

    [Fact]
    public void LevelsAndOrdersSurviveARestart()
    {
        string device = Boot.NewDevice();
        Boot.Start(device);
        Underground();
        Click(Plant1 + "Cover/BuyButton");
        Underground();
        Click(Room1 + "Cover/BuyButton");
        Boot.User.GetRoomData(1).currentOrderCount = 3;
        GenericSingleton<DataController>.instance.SaveRoomData(Boot.User.GetRoomData(1));
        Boot.Do("key Escape");                                     // 저장하고 종료
        UnityHost.Advance(0.5f);
        Transform popup = GenericSingleton<GameManager>.instance.commonPopupPanel.transform;
        Click(popup.parent.name + "/" + popup.name + "/CommonPopup/Contents/Ok");
        UnityHost.Advance(0.5f);
        Assert.True(UnityHost.QuitRequested);

        Boot.Start(device);
        Assert.Equal(1, Boot.User.GetRoomData(1).level);
        Assert.Equal(3, Boot.User.GetRoomData(1).currentOrderCount);
        Assert.Equal(1, Boot.User.GetPlantData(1).level);
        Assert.Equal("1", Text(Room1 + "Open/Floor_Info/LevelText"));
        Assert.Equal(3f, Find(Room1 + "Open/Order_Btn/OrderSlider").GetComponent<Slider>().value);
    }

    private static void Underground()
    {
        Click(Panel + "ScrollButtLayout/DownFloorOnButt");
        UnityHost.Advance(1f);
    }

    private static Image BuyImage(string frame)
    {
        return Find(frame + "Cover/BuyButton").GetComponent<Image>();
    }

    private static Plant Plant(int floor)
    {
        return GenericSingleton<GameManager>.instance.plants.First(plant => plant.floor == floor);
    }

    private static Room Room(int floor)
    {
        return GenericSingleton<GameManager>.instance.rooms.First(room => room.floor == floor);
    }

    private static void Click(string path)
    {
        Assert.Equal("", Boot.Do("click " + path));
    }

    private static GameObject Find(string path)
    {
        int slash = path.IndexOf('/');
        GameObject root = GameObject.Find(path.Substring(0, slash));
        return root.transform.Find(path.Substring(slash + 1)).gameObject;
    }

    private static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }
}
