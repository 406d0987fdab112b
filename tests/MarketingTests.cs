/*
 * Opens the marketing panel from the bottom bar and works its three roulettes (ad, idea, gold)
 * through the host's click and wait commands, then checks the bonus rates in user data, the saved
 * ad rate, room income and the top bar's multiplier text. Unlike the floor tests, the replies of
 * Boot.Do are not checked; state is asserted after waiting. Some tests move the marketing times
 * back or seed Random so cooldowns, expiry and roulette draws can be checked without real waiting.
 */
using DateTime = System.DateTime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Marketing: roulettes by ad, idea and gold, their bonus on the rooms' income and its expiry.
public class MarketingTests
{
    private const string Panel = "Canvas_GameMain/MarketingPanel/";
    /// <summary>
    /// The shared popup that asks before spending idea or gold and that shows the ads notice.
    /// </summary>
    private const string Popup = "Canvas_GameMain/CommonPopupPanel/CommonPopup/Contents/";

    [Fact]
    public void AdRouletteSavesItsRateRaisesIncomeAndTickerThenCoolsDown()
    {
        Boot.Start();
        // The seed makes the roulette's result repeat between runs.
        Random.InitState(7);
        // Room 1 earns 10 per second here, so its income shows the bonus, e.g. rate 3 gives "30".
        BuyRoom();
        Open();

        Boot.Do("click " + Panel + "Rolling_Ads/Button");             // 광고 종료 -> 룰렛
        // Seven seconds lets the roulette stop before the rate is read.
        Boot.Do("wait 7");

        float rate = Boot.User.marketingAdsBonusRate;
        Assert.Contains(rate, new[] { 2f, 3f, 4f });
        Assert.Equal(1, Boot.User.totalWatchingAdCount);
        Assert.Equal(rate, CloudPlayerPrefs.GetFloat("play", "buffAdsRate", 0f));
        Assert.Equal((10 * rate).ToString(), Boot.User.GetRoomData(1).silverIncomePerSeconds.ToString());
        Assert.Equal("x" + rate, Text("Canvas_GameMain/C_TopUIBar/MarketingRate/Text"));
        // The button now counts down the ad cooldown, reading 00:04:xx or 00:05:xx, and is
        // disabled.
        Assert.Matches(@"^00:0[45]:\d\d$", Text(Panel + "Rolling_Ads/Button/Text"));
        Assert.False(Button("Rolling_Ads").enabled);

        // 4배 미만(이 시드에서는 첫 결과)이면 광고로 다시 돌리기 제안: 다시 돌린 뒤 닫기
        Assert.True(rate < 4f);
        Boot.Do("click " + Panel + "PopupReAds/ReRollingButton");
        Boot.Do("wait 7");
        Assert.Equal(2, Boot.User.totalWatchingAdCount);
        Assert.Equal("x" + Boot.User.marketingAdsBonusRate, Text("Canvas_GameMain/C_TopUIBar/MarketingRate/Text"));
        // GameObject.Find no longer finds the retry popup once it has closed.
        Assert.Null(GameObject.Find(Panel + "PopupReAds"));
    }

    [Fact]
    public void WithoutReadyAdsTheAdsPopupShowsInstead()
    {
        // On this platform no ad is ready, so the button opens the common popup instead of an ad.
        Boot.Start(platform: "WindowsEditor");
        Open();

        Boot.Do("click " + Panel + "Rolling_Ads/Button");
        Boot.Do("wait 1");

        Assert.Equal(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Title"), Text(Popup + "Title"));
        Boot.Do("click " + Popup + "Check");
        Assert.Null(GameObject.Find(Panel + "LockPanel"));
        // After Check no lock panel is left and the ad rate stays at its default of 1.
        Assert.Equal(1f, Boot.User.marketingAdsBonusRate);
    }

    [Fact]
    public void IdeaAndGoldRoulettesAskSpendAndRollAndAreOffWhenShort()
    {
        Boot.Start();
        Open();

        Roll("Rolling_Idea");                                          // 아이디어 10 -> 0
        Assert.Equal("0", Boot.User.totalIdea.ToString());
        Assert.Contains(Boot.User.marketingIdeaBonusRate, new[] { 2f, 3f, 4f });
        Assert.False(Button("Rolling_Idea").enabled);

        Roll("Rolling_Gold");                                          // 금화 100 -> 90
        Assert.Equal("90", Boot.User.totalGold.ToString());
        Assert.Contains(Boot.User.marketingGoldBonusRate, new[] { 2f, 3f, 4f });
        // With no ad bonus the top bar shows the product, e.g. 3 × 2 gives "x6".
        Assert.Equal("x" + Boot.User.marketingIdeaBonusRate * Boot.User.marketingGoldBonusRate, Text("Canvas_GameMain/C_TopUIBar/MarketingRate/Text"));
        Assert.True(Button("Rolling_Gold").enabled);
        // 90 - 85 = 5 gold, below the roll's cost of 10, so after a wait the button is off.
        Boot.User.AddTotalGold(-85);
        Boot.Do("wait 1");
        Assert.False(Button("Rolling_Gold").enabled);
    }

    [Fact]
    public void RateFollowsTheChancesAndAnAdRollNeverFallsBelowTheCurrentAdRate()
    {
        Boot.Start();
        Boot.User.SetMarketingAdsBonusRate(3f);                         // 광고 대기(5분)는 끝났고 효과(10분)는 남음
        Boot.User.marketingAdsTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime.AddMinutes(-6);
        Open();

        Boot.Do("click " + Panel + "Rolling_Ads/Button");
        Random.InitState(1);
        // Predicts the game's rerolls: draw from seed 1 until a rate reaches the current 3;
        // reseeding then hands the game the same sequence during its wait.
        float first = Draw(), expected = first;
        while (expected < 3f)
        {
            expected = Draw();
        }
        Assert.Equal(2f, first);                                       // 이 시드의 첫 값은 2배: 3배 미만이라 다시 뽑음
        Random.InitState(1);
        Boot.Do("wait 7");

        Assert.Equal(expected, Boot.User.marketingAdsBonusRate);
    }

    [Fact]
    public void BonusEndsAfterTheMarketingTimeAndRoomsReturnToPlainIncome()
    {
        Boot.Start();
        BuyRoom();
        Open();
        Roll("Rolling_Gold");
        float rate = Boot.User.marketingGoldBonusRate;
        DateTime rolled = Boot.User.marketingGoldTime;

        Boot.User.marketingGoldTime = rolled.AddMinutes(-9);           // 적용 시간 10분 전: 유지
        Boot.Do("wait 1");
        // Nine minutes back is still inside the window, so income stays 10 × rate.
        Assert.Equal((10 * rate).ToString(), Boot.User.GetRoomData(1).silverIncomePerSeconds.ToString());

        // Ten minutes back the bonus has expired: the combined rate returns to 1 and income to the
        // plain 10.
        Boot.User.marketingGoldTime = rolled.AddMinutes(-10);
        Boot.Do("wait 1");
        Assert.Equal(1f, Boot.User.marketingAllBonusRate);
        Assert.Equal("10", Boot.User.GetRoomData(1).silverIncomePerSeconds.ToString());
        Assert.Equal("x1", Text("Canvas_GameMain/C_TopUIBar/MarketingRate/Text"));
    }

    // ConstantValueConcept의 2/3/4배 확률로 나눈 구간에 Random.value가 떨어지는 배율
    private static float Draw()
    {
        float x = Random.value, rate2 = Chance(2), rate3 = Chance(3), sum = rate2 + rate3 + Chance(4);
        // Cuts [0, 1] by the weights: if they were 5, 3 and 2, x ≤ 0.5 gives 2, x ≤ 0.8 gives 3,
        // otherwise 4.
        return x <= rate2 / sum ? 2f : x <= (rate2 + rate3) / sum ? 3f : 4f;
    }

    private static float Chance(int times)
    {
        // Each weight is read from ConstantValueManager under a key built from times, then cast to
        // float.
        return (float)GenericSingleton<ConstantValueManager>.instance["마케팅 " + times + "배 확률"];
    }

    private static void BuyRoom()
    {
        Boot.Do("click Canvas_GameMain/GamePanel/Floor_1/Scroll/Panel/Room_1/frame/Cover/BuyButton");
    }

    private static void Open()
    {
        Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Marketing");
        // Waits a second so the panel is open before its buttons are clicked.
        Boot.Do("wait 1");
    }

    private static void Roll(string rolling)
    {
        // Clicks the roll button, confirms the spend in the common popup, then waits for the
        // roulette to stop.
        Boot.Do("click " + Panel + rolling + "/Button");
        Boot.Do("wait 1");
        Boot.Do("click " + Popup + "Ok");
        Boot.Do("wait 7");
    }

    private static Button Button(string rolling)
    {
        // Finds by full path, so the button must be active to be found.
        return GameObject.Find(Panel + rolling + "/Button").GetComponent<Button>();
    }

    private static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }
}
