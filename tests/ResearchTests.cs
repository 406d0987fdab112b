/*
 * Tests the research panel. Its Basic tab sells upgrades for idea, and its Advance tab sells them
 * for gold behind a knowhow condition. Open clicks the Research button and optionally a tab, and
 * Buy clicks an item's RewardButton; both call UnityHost.Step so the UI refreshes before it is
 * read. Tests check each upgrade's effect on rooms, plants and part-timers, that levels are saved
 * and reloaded, and that each tab keeps its own scroll position. Item rows are numbered from 1 by
 * category.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Research (Reinforce panel): basic upgrades bought with idea, advance upgrades with gold behind knowhow.
public class ResearchTests
{
    private const string Panel = "Canvas_GameMain/ReinforcePanel/";
    private const string Item = Panel + "ListPannel/ScrollView/Viewport/Content/ReinforceItem_";

    [Fact]
    public void BasicTabBuysWithIdeaUntilMaxAndSpeedsUpPartTimers()
    {
        Boot.Start();
        PartTimerData partTimer = HireByGold();
        float frequency = partTimer.orderProcessingFrequency;
        Open(null);
        Assert.Equal("직원 처리 속도", Text(Item + "1/Title"));
        Assert.Equal("10", Text(Item + "1/RewardButton/Reward"));

        Buy(1);                                                   // 아이디어 10 -> 0
        Assert.Equal(1, Boot.User.reinforces.GetLevel(ReinforceType.Basic, 1));
        Assert.Equal("0", Boot.User.totalIdea.ToString());
        // The next level costs 30, and with 0 idea the button is disabled.
        Assert.Equal("30", Text(Item + "1/RewardButton/Reward"));
        Assert.False(RewardButton(1).enabled);
        Buy(1);                                                   // 아이디어 부족: 버튼 꺼짐
        Assert.Equal(1, Boot.User.reinforces.GetLevel(ReinforceType.Basic, 1));

        Boot.User.AddTotalIdea(30);
        // A Step is needed before the button re-enables after the idea change.
        UnityHost.Step();
        Assert.True(RewardButton(1).enabled);
        Buy(1);
        Assert.Equal("MAX", Text(Item + "1/RewardButton/Reward"));
        Assert.False(RewardButton(1).enabled);
        // After two levels the frequency is the original times 100/120; for example, 15 s becomes
        // 12.5 s.
        Assert.Equal(frequency * 100 / 120, partTimer.orderProcessingFrequency, 3);
    }

    [Fact]
    public void BasicIncomeAndPowerUpgradesReachRoomsAndPlants()
    {
        Boot.Start();
        Boot.Do("click Canvas_GameMain/GamePanel/Floor_1/Scroll/Panel/Room_1/frame/Cover/BuyButton");
        // A bought room 1 earns 10 silver per second before any research.
        Assert.Equal("10", Boot.User.GetRoomData(1).silverIncomePerSeconds.ToString());
        Boot.User.AddTotalIdea(20);
        Open(null);
        Buy(2);                                                   // 은화 수입 +10
        Buy(3);                                                   // 발전량 +10
        Buy(4);                                                   // 1~6층 수입 +20

        // 10 x 130% = 13: room 1 gets both the income +10 and the floors 1 to 6 +20. Room 7 gets
        // only the +10, so 110.
        Assert.Equal("13", Boot.User.GetRoomData(1).silverIncomePerSeconds.ToString());
        Assert.Equal("130", Boot.User.GetRoomData(6).silverIncomeBonusRate.ToString());
        Assert.Equal("110", Boot.User.GetRoomData(7).silverIncomeBonusRate.ToString());
        Assert.Equal(110f, Boot.User.GetPlantData(1).generationPowerBonusRate);
    }

    [Fact]
    public void AdvanceTabBuysWithGoldBehindKnowhowSavesAndSurvivesRestart()
    {
        string device = Boot.NewDevice();
        Boot.Start(device);
        // The slot count is read before buying, so the +1 can be measured.
        int slots = Boot.User.partTimerSlotCount;
        Open("AdvanceButton");
        Assert.Equal("직원 슬롯", Text(Item + "3/Title"));
        Assert.Equal("노하우 0이상", Text(Item + "3/Condition"));
        Assert.Equal("GoldCoin", GameObject.Find(Item + "3/RewardButton/RewardIcon").GetComponent<Image>().sprite.name);

        Buy(3);                                                   // 금화 100 -> 80
        Assert.Equal("80", Boot.User.totalGold.ToString());
        Assert.Equal(slots + 1, Boot.User.partTimerSlotCount);
        // The next level costs 50 and needs knowhow 10. With 80 gold the button stays off until
        // knowhow reaches 10.
        Assert.Equal("50", Text(Item + "3/RewardButton/Reward"));
        Assert.Equal("노하우 10이상", Text(Item + "3/Condition"));
        Assert.False(RewardButton(3).enabled);                    // 금화는 충분, 노하우 0 < 10
        Boot.User.AddTotalKnowhow(10);
        UnityHost.Step();
        Assert.True(RewardButton(3).enabled);

        // The 2 s allows the save. The gold spend gets its own GoldUse file, and play.json holds
        // the Advance3 key.
        UnityHost.Advance(2f);
        Assert.NotEmpty(Directory.GetFiles(device, "*_GoldUse_play.json", SearchOption.AllDirectories));
        Assert.Contains("userData_Reinforce_category_Advance3", File.ReadAllText(Directory.GetFiles(device, "play.json", SearchOption.AllDirectories)[0]));

        // The restart must reload level 1 and the extra slot, and the item must show the next
        // price, 50.
        Boot.Start(device);
        Assert.Equal(1, Boot.User.reinforces.GetLevel(ReinforceType.Advance, 3));
        Assert.Equal(slots + 1, Boot.User.partTimerSlotCount);
        Open("AdvanceButton");
        Assert.Equal("50", Text(Item + "3/RewardButton/Reward"));
    }

    [Fact]
    public void AdvanceUpgradesReachIncomeCostFrequencyAndOrderRates()
    {
        Boot.Start();
        Boot.Do("click Canvas_GameMain/GamePanel/Floor_1/Scroll/Panel/Room_1/frame/Cover/BuyButton");
        RoomData room = Boot.User.GetRoomData(1);
        float orderRate = room.orderOutputRate;
        // The starting 100 gold plus these 100 pays for categories 1, 2, 4, 6 and 7.
        Boot.User.AddTotalGold(100);
        Open("AdvanceButton");
        foreach (int category in new[] { 1, 2, 4, 6, 7 })
        {
            Buy(category);
        }

        Assert.Equal("120", room.silverIncomeBonusRate.ToString());      // 고급 은화 수입 +20
        Assert.Equal(120f, Boot.User.GetPlantData(1).generationPowerBonusRate);
        Assert.Equal(orderRate * 0.9f, room.orderOutputRate, 3);         // 업무 감소 -10
        Assert.Equal(90f, room.silverIncomeFrequencyBonusRate);          // 수입 주기 -10
        RoomData room13 = Boot.User.GetRoomData(13);
        room13.Upgrade(1);
        Assert.Equal(5f, room13.silverIncomeFrequency);                  // 6초 * 90%: 5초마다
        // Per-second income is the per-frequency amount divided by that 5 s.
        Assert.Equal((room13.silverIncomePerFrequency / 5).ToString(), room13.silverIncomePerSeconds.ToString());
        Assert.Equal(90f, room.silverCostBonusRate);                     // 비용 절감 -10
        Assert.Equal(90f, Boot.User.GetPlantData(1).silverCostBonusRate);
        Buy(5);                                                          // 업무 증가 +10
        // Category 5 adds the 10 back, so orderOutputRate returns to its starting value.
        Assert.Equal(orderRate, room.orderOutputRate, 3);
    }

    [Fact]
    public void AdvanceBreakUpgradeRaisesTheIncomeWhileAway()
    {
        Boot.Start();
        Boot.Do("click Canvas_GameMain/GamePanel/Floor_1/Scroll/Panel/Room_1/frame/Cover/BuyButton");
        Open("AdvanceButton");
        Buy(8);                                                          // 휴식 수입 +10 (기본 10%)

        // Setting lastPlayedTime 10 minutes back, then pausing and resuming, makes the game show
        // away income. The popup shows the rate, 20% with the upgrade.
        CloudPlayerPrefs.SetString("play", "lastPlayedTime", GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime.AddMinutes(-10).ToString());
        Boot.Do("pause");
        Boot.Do("resume");
        UnityHost.Step(2);
        Assert.Contains("(20%)", Text("Canvas_GameMain/CommonPopupPanel/CommonPopup/Contents/Description"));
    }

    [Fact]
    public void SwitchingTabsKeepsEachTabsScrollPosition()
    {
        Boot.Start();
        Open(null);
        ScrollRect scroll = GameObject.Find(Panel + "ListPannel/ScrollView").GetComponent<ScrollRect>();
        // set moves the scroll to a normalized position. A tab not yet visited opens at the top,
        // 1.
        Boot.Do("set " + Panel + "ListPannel/ScrollView 0.25");
        Boot.Do("click " + Panel + "AdvanceButton");
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        Boot.Do("set " + Panel + "ListPannel/ScrollView 0.5");
        // Returning to Basic restores 0.25, and Advance then restores 0.5.
        Boot.Do("click " + Panel + "BasicButton");
        Assert.Equal(0.25f, scroll.verticalNormalizedPosition);
        Boot.Do("click " + Panel + "AdvanceButton");
        Assert.Equal(0.5f, scroll.verticalNormalizedPosition);
    }

    private static void Open(string tab)
    {
        // With tab null the panel stays on the tab it opens with, which the Basic tests use.
        Assert.Equal("", Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Research"));
        UnityHost.Step();
        if (tab != null)
        {
            Assert.Equal("", Boot.Do("click " + Panel + tab));
        }
        UnityHost.Step();
    }

    private static void Buy(int item)
    {
        Boot.Do("click " + Item + item + "/RewardButton");
        UnityHost.Step();
    }

    private static PartTimerData HireByGold()
    {
        Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Office");
        UnityHost.Advance(1f);
        foreach (string button in new[] { "OfficePanel/GoldHireButton", "CommonPopupPanel/CommonPopup/Contents/Ok", "CommonPopupPanel/CommonPopup/Contents/Check" })
        {
            // The hire, Ok and Check clicks must each succeed, with 3 s between them for the
            // hiring effect.
            Assert.Equal("", Boot.Do("click Canvas_GameMain/" + button));
            UnityHost.Advance(3f);
        }
        // Assert.Single fails unless exactly one part-timer exists.
        return Assert.Single(Boot.User.GetAllPartTimerDatas()).Value;
    }

    private static Button RewardButton(int item)
    {
        // Tests read Button.enabled to see whether a purchase is allowed.
        return GameObject.Find(Item + item + "/RewardButton").GetComponent<Button>();
    }

    private static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }
}
