/*
 * Tests the report panel opened from the office: its status figures, popularity rewards, the
 * reopen flow, and the open bonus that follows a reopen. Expected values are computed from
 * Boot.User room and plant data and formatted with Number, so they match the panel's text.
 * BuyRoomsAndPlants gives a large silver balance, switches to bulk purchase and buys three plants
 * and rooms 1 and 2. OpenReport and Reopen are the click sequences the tests chain together. A
 * reopen pays knowhow and idea, resets the building and returns home after about 3 s.
 */
using System;
using System.IO;
using System.Linq;
using MassiveNumber;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The report (Business) opened from the office - status, popularity rewards, reopening the business.
/// </summary>
public class ReportTests
{
    const string Report = "Canvas_GameMain/ReportPanel/Report/";
    const string Floor1 = "Canvas_GameMain/GamePanel/Floor_1/Scroll/Panel/Room_";
    const string Layout = "Canvas_GameMain/C_LowUIBar/Butt_Layout/";

    [Fact]
    public void StatusShowsIncomePowerHighestFloorStarsAndGrades()
    {
        Boot.Start();
        BuyRoomsAndPlants();
        OpenReport();

        UserData user = Boot.User;
        // Income is the sum of silverIncomePerSeconds over floors 1 to 30, formatted the way the
        // panel formats it.
        BigInteger income = Enumerable.Range(1, 30).Aggregate(BigInteger.Zero, (s, f) => s + user.GetRoomData(f).silverIncomePerSeconds);
        Assert.Equal(Number(income), Label("Status/SilverIncomePerSeconds"));
        Assert.Equal("+ " + Number(user.totalGenerationPower), Label("Status/TotalPowerProduction"));
        // Consumption is expected only from rooms 1 and 2, the rooms bought.
        Assert.Equal("- " + Number(user.GetRoomData(1).consumePower + user.GetRoomData(2).consumePower), Label("Status/TotalPowerConsume"));
        // Bulk purchase buys each room straight to level 50.
        Assert.Equal("Floor 2 (Lv.50)", Label("Status/MaximumBoughtRoomFloor"));
        // Stars are summed over 30 rooms and 6 plants.
        int stars = Enumerable.Range(1, 30).Sum(f => user.GetRoomData(f).accumulateStar) + Enumerable.Range(1, 6).Sum(f => user.GetPlantData(f).accumulateStar);
        Assert.Equal(stars.ToString(), Label("Status/TotalGainedStarCount"));
        // Grade 4 counts as platinum. With rooms 1 and 2 at level 50, at least two are expected.
        int platinum = Enumerable.Range(1, 30).Count(f => user.GetRoomData(f).grade == 4) + Enumerable.Range(1, 6).Count(f => user.GetPlantData(f).grade == 4);
        Assert.True(platinum >= 2);
        Assert.Equal(platinum.ToString(), Label("Status/TotalGainedPlatinumGradeCount"));
    }

    [Fact]
    public void ReachedPopularityOffersItsGoldAndTheRewardButtonPaysItWithTheSilverBonus()
    {
        Boot.Start();
        OpenReport();
        Assert.Equal("LV1", Label("CurrentPopularity/Step"));
        Assert.Equal("5", Label("CurrentPopularity/RewardButton/Value"));
        Assert.Equal("LV2", Label("NextPopularity/Step"));
        Assert.Equal("2", Label("NextPopularity/NeedKnowhow"));
        Assert.Equal("NextRewardsButt", GameObject.Find(Report + "NextPopularity/RewardButton").GetComponent<Image>().sprite.name);

        // Claiming level 1 pays 5 gold (100 to 105) and sets the silver bonus per second to 10.
        // The level's reward entry then reads 0, and the button is gone: Find returns null, which
        // converts to false.
        Boot.Do("click " + Report + "CurrentPopularity/RewardButton");

        Assert.Equal((BigInteger)105, Boot.User.totalGold);
        Assert.Equal((BigInteger)10, Boot.User.popularityRewardSilverBonusPerSecond);
        Assert.Equal(0, Boot.User.GetPopularityReward(1));
        Assert.False(GameObject.Find(Report + "CurrentPopularity/RewardButton"));
    }

    [Fact]
    public void AllReachedLevelsArePaidTogetherAndTheLastLevelShowsMax()
    {
        Boot.Start();
        Boot.User.AddTotalKnowhow(48); // PopularityConcept: level 25 needs 48
        OpenReport();
        Assert.Equal("LV25", Label("CurrentPopularity/Step"));
        Assert.Equal("225", Label("CurrentPopularity/RewardButton/Value")); // 20 x 5 + 5 x 25
        Assert.Equal("MAX", Label("NextPopularity/Step"));

        Boot.Do("click " + Report + "CurrentPopularity/RewardButton");

        // 100 starting gold plus the 225 paid.
        Assert.Equal((BigInteger)325, Boot.User.totalGold);
        Assert.Equal((BigInteger)250, Boot.User.popularityRewardSilverBonusPerSecond); // the highest level's bonus
    }

    [Fact]
    public void ReopenIsEnabledOnlyWhenTheFloorsBoughtReachTheHighestClaimedLevel()
    {
        Boot.Start();
        OpenReport();
        // Before any floor is bought, reopen is off and the condition names floor 1.
        Assert.False(GameObject.Find(Report + "Reopen/ReopenButton").GetComponent<Button>().interactable);
        Assert.Equal("1층 구매 후 가능", Label("Reopen/ReopenConditionDescription"));

        Boot.User.AddTotalKnowhow(8); // level 5 reached
        Boot.Do("click " + Report + "CloseButton");
        // Level 5 is reached but not yet claimed, so with floor 2 bought the reopen button turns
        // on.
        BuyRoomsAndPlants();
        OpenReport();
        Assert.True(GameObject.Find(Report + "Reopen/ReopenButton").GetComponent<Button>().interactable);
        Assert.Equal("재오픈할 수 있습니다.", Label("Reopen/ReopenConditionDescription"));

        Boot.Do("click " + Report + "CurrentPopularity/RewardButton"); // claimed level 5 > floor 2
        Assert.False(GameObject.Find(Report + "Reopen/ReopenButton").GetComponent<Button>().interactable);
        Assert.Equal("5층 구매 후 가능", Label("Reopen/ReopenConditionDescription"));
    }

    [Fact]
    public void ReopenGainsKnowhowAndIdeaResetsTheBuildingReturnsHomeSavesAndPostsScores()
    {
        string device = Boot.NewDevice();
        Boot.Start(device);
        BuyRoomsAndPlants();
        // Seeding before the 30 s run fixes where the papers (Crap_Image_1 to 10 in room 1)
        // appear, and at least one must be showing.
        UnityEngine.Random.InitState(7);
        UnityHost.Advance(30f);
        // Counts the active paper images 1 to 10 in room 1; Find returns null for inactive or
        // missing ones.
        Func<int> papers = () => Enumerable.Range(1, 10).Count(i => GameObject.Find(Floor1 + "1/Inside_State/Crap_Image_" + i));
        Assert.NotEqual(0, papers());
        OpenReport();
        // knowhow = level / 10 * floor * grade: 5*1*4 + 5*2*4 = 60; idea = 60 / 10 = 6, + 6 * 90% (900 - 0 knowhow) / 10 = 54
        Assert.Equal("+ 60", Label("Reopen/ReopenKnowhow"));
        Assert.Equal("아이디어 +6+보너스 54 (90.0%)", Label("Reopen/ReopenIdea"));

        Reopen();

        // Reset state after the reopen: knowhow 60, idea 10 start plus 6 plus 54, and silver back
        // to 100. Also no rooms or plants bought, power +10, one expansion, the stamp shown and
        // bulk back to X 1.
        Assert.Equal((BigInteger)60, Boot.User.totalKnowhow);
        Assert.Equal((BigInteger)(10 + 6 + 54), Boot.User.totalIdea);
        Assert.Equal((BigInteger)100, Boot.User.totalSilver);
        Assert.Equal(0, Boot.User.GetMaximumFloorOfRoomsBought());
        Assert.Equal(0, Boot.User.GetMaximumFloorOfPlantsBought());
        Assert.Equal("+10", GameObject.Find("Canvas_GameMain/C_TopUIBar/Power/Text").GetComponent<Text>().text);
        Assert.Equal(1, Boot.User.totalExpansionCount);
        Assert.True(GameObject.Find(Report + "StampPanel/Stamp"));
        Assert.Equal("X 1", GameObject.Find(Layout + "Butt_BulkPurchase/Icon").GetComponent<Text>().text);

        // About 3 s later the panel is gone, the mode is Home, room 1 is for sale again and the
        // papers are cleared.
        Boot.Do("wait 3");

        Assert.False(GameObject.Find("Canvas_GameMain/ReportPanel"));
        Assert.Equal(MainMenu.EMainMenu.Home, GameObject.Find("Canvas_GameMain").GetComponent<MainMenu>().mode);
        Assert.True(GameObject.Find(Floor1 + "1/frame/Cover/BuyButton"));
        Assert.Equal(0, papers());
        string save = File.ReadAllText(Directory.GetFiles(device, "play.json", SearchOption.AllDirectories).Single());
        // Spaces are removed before matching, so the check does not depend on the JSON's spacing.
        Assert.Contains("\"userData_totalExpansionCount\":\"1\"", save.Replace(" ", ""));
        var scores = GooglePlayGames.PlayGamesPlatform.Instance.ReportedScores;
        Assert.Equal(2 * 10000 + 50, scores[GooglePlayGameServicesIDs.leaderboard_leaderboard___daily___attendance]);
        // The accumulate leaderboard gets 60, the knowhow the reopen paid.
        Assert.Equal(60, scores[GooglePlayGameServicesIDs.leaderboard_leaderboard___accumulate___attendance]);
    }

    [Fact]
    public void TheOpenBonusMultipliesRoomIncomeByItsRateUntilItsTimeEnds()
    {
        Boot.Start();
        const string BonusText = "Canvas_GameMain/C_TopUIBar/OpenBonusPanel/Text"; // shown only while the panel is open
        Assert.False(GameObject.Find(BonusText));
        BuyRoomsAndPlants();
        OpenReport();
        Reopen();
        Boot.Do("wait 3");
        Assert.True(GameObject.Find(BonusText));

        Boot.Do("click " + Floor1 + "1/frame/Cover/BuyButton");
        Boot.Do("wait 1");
        RoomData room = Boot.User.GetRoomData(1);
        // 212 is 2 x 106: the open bonus rate 2 times the 106% that 60 knowhow gives. 106% is the
        // value once the bonus ends.
        Assert.Equal(2f, Boot.User.superBonusRate);
        Assert.Equal("x2", GameObject.Find("Canvas_GameMain/C_TopUIBar/MarketingRate/Text").GetComponent<Text>().text);
        Assert.Equal(212.0, (float)room.silverIncomeBonusRate, 3); // 60 knowhow: +6%

        // the bonus runs on the server clock: its 300 s (오픈빨 적용 시간) have gone by
        Boot.User.superBonusTime = Boot.User.superBonusTime.AddSeconds(-300);
        // One second later the bonus is over: rate 1, the panel text gone, the room back to 106
        // and the label x1.
        Boot.Do("wait 1");

        Assert.Equal(1f, Boot.User.superBonusRate);
        Assert.False(GameObject.Find(BonusText));
        Assert.Equal(106.0, (float)room.silverIncomeBonusRate, 3);
        Assert.Equal("x1", GameObject.Find("Canvas_GameMain/C_TopUIBar/MarketingRate/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void From900KnowhowReopenGivesNoIdeaBonus()
    {
        Boot.Start();
        // 1000 knowhow is past the 900 in the bonus formula, so only the base idea of 60 / 10 = 6
        // is paid. Knowhow becomes 1000 + 60, and idea becomes 10 + 6.
        Boot.User.AddTotalKnowhow(1000);
        BuyRoomsAndPlants();
        OpenReport();
        Assert.Equal("+ 60", Label("Reopen/ReopenKnowhow"));
        Assert.Equal("아이디어 +6", Label("Reopen/ReopenIdea"));

        Reopen();

        Assert.Equal((BigInteger)1060, Boot.User.totalKnowhow);
        Assert.Equal((BigInteger)16, Boot.User.totalIdea);
    }

    // Plenty of silver, bulk x50: plants B1-B3 underground, then rooms 1 and 2 (level 50, platinum).
    private static void BuyRoomsAndPlants()
    {
        // 10^12 silver covers every purchase at bulk x50.
        Boot.User.AddTotalSilver(BigInteger.Parse("1000000000000"));
        Boot.Do("click " + Layout + "Butt_Home");
        // Two presses of the bulk button set the x50 mode.
        Boot.Do("click " + Layout + "Butt_BulkPurchase");
        Boot.Do("click " + Layout + "Butt_BulkPurchase");
        // The same button is pressed before the plants and again before the rooms; the 2 s waits
        // let the scroll finish.
        Boot.Do("click Canvas_GameMain/GamePanel/ScrollButtLayout/DownFloorOnButt");
        Boot.Do("wait 2");
        for (int plant = 1; plant <= 3; plant++)
        {
            Assert.Equal("", Boot.Do("click Canvas_GameMain/GamePanel/UnderFloor_1/Scroll/Panel/Plant_B" + plant + "/frame/Cover/BuyButton"));
        }
        Boot.Do("click Canvas_GameMain/GamePanel/ScrollButtLayout/DownFloorOnButt");
        Boot.Do("wait 2");
        for (int floor = 1; floor <= 2; floor++)
        {
            Assert.Equal("", Boot.Do("click " + Floor1 + floor + "/frame/Cover/BuyButton"));
            Boot.Do("wait 0.5");
        }
    }

    private static void OpenReport()
    {
        Boot.Do("click " + Layout + "Butt_Office");
        Boot.Do("wait 0.1");
        // The report button lives in the office panel, so the office is opened first.
        Assert.Equal("", Boot.Do("click Canvas_GameMain/OfficePanel/ReportButton"));
        Boot.Do("wait 0.1");
    }

    private static void Reopen()
    {
        // A reopen needs the confirmation popup's Ok, and both clicks must succeed.
        Assert.Equal("", Boot.Do("click " + Report + "Reopen/ReopenButton"));
        Boot.Do("wait 0.1");
        Assert.Equal("", Boot.Do("click Canvas_GameMain/CommonPopupPanel/CommonPopup/Contents/Ok"));
        Boot.Do("wait 0.1");
    }

    private static string Label(string path)
    {
        // Paths are relative to the Report panel.
        return GameObject.Find(Report + path).GetComponent<Text>().text;
    }

    private static string Number(BigInteger value)
    {
        GameSetting setting = GenericSingleton<GameSetting>.instance;
        // Uses the game's number settings (symbols, radix, displayed symbol count, fraction
        // digits), so the expected text matches the panel's text.
        return value.ToString(setting.symbolOfNumbers, setting.radixCount, setting.displaySymbolCount, setting.fractionalPartCount);
    }
}
