/*
 * Tests the shop tab end to end. Each test starts a new player on its own device directory
 * (NewRun) and opens the purchase panel (OpenShop). It then clicks shop and popup buttons by
 * hierarchy path, advancing half a second so that popups appear. Results are checked as currencies
 * on Boot.User, popup text against LocalizationManager, and save files found by Saved.
 * UnityPurchasing.TestPaid is switched on only inside try/finally, so a failing test cannot leave
 * paid billing on for later tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MassiveNumber;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shop: silver for gold, gold by in-app purchase, gold by ad, restore purchases.
/// </summary>
public class ShopTests
{
    /// <summary>
    /// Path prefix of the shop items; a test appends an item name and child path to it.
    /// </summary>
    private const string Shop = "Canvas_GameMain/PurchasePanel/ScrollRect_Layout/Shop_Layout/";
    /// <summary>
    /// Fixed path of the common popup's contents, to which a button or text name is appended.
    /// </summary>
    private const string Popup = "Canvas_GameMain/CommonPopupPanel/CommonPopup/Contents/";

    [Fact]
    public void SilverPackShowsIncomeTimesMultiplierAndBuyingItSpendsGoldAndSavesGoldUseThenAutoSave()
    {
        string device = NewRun();
        // Buying room 1 of floor 1 gives the player a silver income, which the silver pack's
        // amount is built on.
        Boot.Do("click Canvas_GameMain/GamePanel/Floor_1/Scroll/Panel/Room_1/frame/Cover/BuyButton");
        OpenShop();

        // silver_1: 비용 10 금화, 총합 600 = 10분 수입
        BigInteger amount = Boot.User.GetTotalSilverIncomePerSeconds() * 600;
        // With zero income the pack would be worth nothing and the label check would prove little.
        Assert.True(amount > BigInteger.Zero);
        GameSetting setting = GenericSingleton<GameSetting>.instance;
        // The amount is formatted with GameSetting's symbols, radix, symbol count and fraction
        // digits, so it must match the label character for character.
        Assert.Equal(amount.ToString(setting.symbolOfNumbers, setting.radixCount, setting.displaySymbolCount, setting.fractionalPartCount),
            Text(Shop + "Silver_1/Text_Purchases"));
        Assert.Equal("10", Text(Shop + "Silver_1/Text_Purchases/Text_PurchaseCost"));

        BigInteger gold = Boot.User.totalGold;
        Boot.Do("click " + Shop + "Silver_1/BuyButt");
        UnityHost.Advance(0.5f);
        // The first click only opens the confirm popup; nothing has been spent yet.
        Assert.Equal(Localized("Shop_Payment_Confirm"), Text(Popup + "Message"));
        BigInteger silver = Boot.User.totalSilver;
        amount = Boot.User.GetTotalSilverIncomePerSeconds() * 600; // as the shop computed it this frame
        // The OK click applies the purchase within the same call, so silver and gold are checked
        // without advancing time.
        Assert.Equal("", Boot.Do("click " + Popup + "Ok"));
        Assert.Equal(amount, Boot.User.totalSilver - silver);
        Assert.Equal(gold - 10, Boot.User.totalGold);
        // Half a second later the success popup is showing and the saves have been written.
        UnityHost.Advance(0.5f);

        Assert.Equal(Localized("Shop_Payment_Ok"), Text(Popup + "Message"));
        // Single fails unless exactly one GoldUse snapshot exists.
        string goldUse = Saved(device, "*_GoldUse_play.json").Single();
        // The fragment includes the writer's exact spacing around the colon, so a change in JSON
        // formatting breaks this match.
        string saved = "\"userData_totalGainGold\": \"" + (gold - 10) + "\"";
        Assert.Contains(saved, File.ReadAllText(goldUse));
        // The regular play.json carries the same gold total as the GoldUse snapshot.
        Assert.Contains(saved, File.ReadAllText(Saved(device, "play.json").Single()));
    }

    [Fact]
    public void SilverPackWithTooLittleGoldShowsTheNoMoneyPopup()
    {
        NewRun();
        OpenShop();
        // Adding minus the current total plus 49 leaves exactly 49 gold, one short of the pack's
        // price.
        Boot.User.AddTotalGold(-Boot.User.totalGold + 49); // silver_2 costs 50

        Boot.Do("click " + Shop + "Silver_2/BuyButt");
        UnityHost.Advance(0.5f);

        Assert.Equal(Localized("Shop_Payment_Nomoney"), Text(Popup + "Message"));
        // The refused purchase leaves the gold untouched.
        Assert.Equal(new BigInteger(49), Boot.User.totalGold);
    }

    [Fact]
    public void GoldPackShowsPriceAmountAndLimitAndUnpaidBillingShowsTheCancelPopup()
    {
        NewRun();
        OpenShop();
        // gold_1: 총합 200, 세금포함 1100, 제한 1 / gold_2: 550, 5500, no limit
        Assert.Equal("200", Text(Shop + "Gold_1/ProductsIMG/Price_Text"));
        Assert.Equal(string.Format(Localized("Unit_Cash"), 1100), Text(Shop + "Gold_1/Text"));
        Assert.Equal(string.Format(Localized("Shop_Sale_limited"), 1), Text(Shop + "Gold_1/ProductsIMG/Text_Onetime"));
        // GameObject.Find only finds active objects, so this passes whether the limit label is
        // missing or inactive.
        Assert.Null(GameObject.Find(Shop + "Gold_2/ProductsIMG/Text_Onetime"));

        BigInteger gold = Boot.User.totalGold;
        Boot.Do("click " + Shop + "Gold_1/BuyButton");
        UnityHost.Advance(0.5f);
        Assert.Equal(Localized("Shop_Payment_Confirm"), Text(Popup + "Message"));
        // With TestPaid off, billing does not pay, so confirming ends in the cancel popup.
        Boot.Do("click " + Popup + "Ok");
        UnityHost.Advance(0.5f);

        Assert.Equal(Localized("Shop_Payment_Cancel"), Text(Popup + "Message"));
        Assert.Equal(gold, Boot.User.totalGold);
        // The failed payment does not count toward the pack's one-time limit.
        Assert.Equal(0, Boot.User.purchaseCount["gold_1"]);
    }

    [Fact]
    public void PaidGoldPackAddsInAppGoldCountsToSoldOutAndSavesInAppWithTheReceipt()
    {
        string device = NewRun();
        OpenShop();
        BigInteger gold = Boot.User.totalGold;
        // TestPaid makes billing report success; the finally block turns it off again.
        UnityPurchasing.TestPaid = true;
        try
        {
            Boot.Do("click " + Shop + "Gold_1/BuyButton");
            UnityHost.Advance(0.5f);
            Boot.Do("click " + Popup + "Ok");
            UnityHost.Advance(0.5f);
        }
        finally
        {
            UnityPurchasing.TestPaid = false;
        }

        Assert.Equal(Localized("Shop_Payment_Ok"), Text(Popup + "Message"));
        // The 200 gold is added to the total and also counted separately as in-app gold.
        Assert.Equal(gold + 200, Boot.User.totalGold);
        Assert.Equal(new BigInteger(200), Boot.User.totalInAppGold);
        Assert.Equal(1, Boot.User.purchaseCount["gold_1"]);
        // Reaching the one-time limit shows the sold-out image, removes the buy text and disables
        // the button.
        Assert.NotNull(GameObject.Find(Shop + "Gold_1/SoldOutIMG"));
        Assert.Null(GameObject.Find(Shop + "Gold_1/BuyButton/BuyText"));
        Assert.False(GameObject.Find(Shop + "Gold_1/BuyButton").GetComponent<Button>().enabled);

        // The InApp save has a metadata file beside it, and the checks below match substrings of
        // its compact JSON.
        string metadata = File.ReadAllText(Saved(device, "*_InApp_play.json.metadata.json").Single());
        foreach (string item in new[] { "\"Store\":\"GooglePlay\"", "\"Payload-json-productId\":\"gold_1\"", "\"Gold-After-InApp\":\"200\"", "\"Amount\":\"200\"", "\"Cost\":\"1100\"" })
        {
            Assert.Contains(item, metadata);
        }
        // Only the start of the order id is fixed, so only that prefix is checked.
        Assert.Contains("\"Payload-json-orderId\":\"GPA.", metadata);
    }

    [Fact]
    public void GoldByAdShinesOffersOneToTenGoldAndTheButtonWaitsOutItsCooldown()
    {
        NewRun();
        OpenShop();
        // The seed makes the offer repeatable, but the test still accepts any amount from 1 to 10.
        UnityEngine.Random.InitState(7);
        BigInteger gold = Boot.User.totalGold;

        Boot.Do("click " + Shop + "ADPanel/ADPannelIMG/ADPlayButton");
        // After 1.5 seconds the ad flow has reached the reward popup with its light effect.
        UnityHost.Advance(1.5f);
        Assert.NotNull(GameObject.Find(Popup + "PT_Light"));
        string message = Text(Popup + "Message");
        // The message starts with the offered amount followed by a space, so the first word parses
        // as the amount.
        int offered = int.Parse(message.Split(' ')[0]);
        Assert.InRange(offered, 1, 10);
        Assert.Equal(offered + " " + Localized("Popup_ShopAds_Description"), message);

        Assert.Equal("", Boot.Do("click " + Popup + "Check"));
        UnityHost.Advance(0.5f);
        // Pressing Check grants exactly the offered amount.
        Assert.Equal(gold + offered, Boot.User.totalGold);
        Assert.Null(GameObject.Find(Shop + "ADPanel/ADPannelIMG/ADPlayButton"));
        // The play button is replaced by a waiting button whose text shows a countdown.
        Assert.StartsWith("광고 대기\n00:0", Text(Shop + "ADPanel/ADPannelIMG/ADWaitingButton/Text"));

        // 대기 시간(광고 시간(금화획득, 분))이 지나면 다시 광고 보기
        int minutes = (int)GenericSingleton<ConstantValueManager>.instance["광고 시간(금화획득, 분)"];
        // Moving the stored ad time back by the cooldown's minutes expires the cooldown at once,
        // so one Step swaps the buttons back.
        Boot.User.purchaseAdsTime = Boot.User.purchaseAdsTime.AddMinutes(-minutes);
        UnityHost.Step();
        Assert.NotNull(GameObject.Find(Shop + "ADPanel/ADPannelIMG/ADPlayButton"));
        Assert.Null(GameObject.Find(Shop + "ADPanel/ADPannelIMG/ADWaitingButton"));
    }

    [Theory]
    [InlineData("IPhonePlayer", "RestorePurchases continuing: True")]
    [InlineData("Android", "RestorePurchases FAIL. Not supported on this platform. Current = Android")]
    public void RestorePurchasesAnswersOnIosOnly(string platform, string log)
    {
        // The platform decides which answer Restore gets, and Boot.Log captures the log of that
        // click.
        NewRun(platform);
        OpenShop();
        Assert.Contains(log, Boot.Log(() => Boot.Do("click " + Shop + "RestoreButton")));
    }

    /// A new player's run of the game on a device of its own (the shop tab not yet opened).
    private static string NewRun(string platform = "Android")
    {
        string device = Boot.NewDevice();
        Boot.Start(device, platform);
        // The device directory is returned so that Saved can find this run's files.
        return device;
    }

    private static void OpenShop()
    {
        // The purchase-tab click must reply with an empty string, and half a second lets the panel
        // open.
        Assert.Equal("", Boot.Do("click Canvas_GameMain/C_LowUIBar/Butt_Layout/Butt_Purchase"));
        UnityHost.Advance(0.5f);
    }

    private static string[] Saved(string device, string pattern)
    {
        // FIREBASE_STORAGE_DIR, when set, replaces the storage folder under the device directory,
        // and every subfolder is searched.
        string root = Environment.GetEnvironmentVariable("FIREBASE_STORAGE_DIR") ?? Path.Combine(device, "storage");
        return Directory.GetFiles(root, pattern, SearchOption.AllDirectories);
    }

    private static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    private static string Localized(string key)
    {
        // Expected texts come from the same localization data the game loaded, so the tests do not
        // depend on one language's wording.
        return GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(key);
    }
}
