/*
 * Runs the shop panel. Start loads product rows from a CSV resource into a dictionary keyed by ID.
 * Rows whose ID starts with "gold" are bound to store-purchase slots and rows starting with
 * "silver" to gold-for-silver slots, each by sequence number, and their buy buttons and the store
 * callback are hooked up. Every frame, silver offers are recomputed from total income per second
 * and the ad button is switched by cooldown. Purchases pass a confirmation popup, raise lockPanel,
 * change userData and save to the cloud; the result popup lowers lockPanel when dismissed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using MassiveNumber;

using Newtonsoft.Json.Linq;

public class Purchase : MonoBehaviour
{
    /// <summary>
    /// Raised while a purchase or ad is in progress. Only showPopupAndClose and HandleShowResult
    /// lower it.
    /// </summary>
    [SerializeField]
    private GameObject lockPanel;
    /// <summary>
    /// Both lists are indexed by a row's sequence minus one, so sequence 1 maps to element 0.
    /// </summary>
    [SerializeField]
    private List<GameObject> silverObjects;
    [SerializeField]
    private List<GameObject> goldObjects;

    private InAppPurchaser inAppPurchaser;
    private Dictionary<string, PurchaseConceptData> concept;
    /// <summary>
    /// Silver granted per silver product ID. Update refreshes it every frame and purchaseSilver
    /// reads it at confirmation.
    /// </summary>
    private Dictionary<string, BigInteger> silverAmounts;

    /// <summary>
    /// In seconds, compared against TotalSeconds in Update.
    /// </summary>
    private int watchingAdDuration;
    private System.DateTime ADtime;

    private string popupTitle;
    private Sprite popupImage;
    private string popupMessage;

    void Start()
    {
        // The constant is multiplied by 60 to give seconds.
        watchingAdDuration = 60 * (int)GenericSingleton<ConstantValueManager>.instance["광고 시간(금화획득, 분)"];

        this.concept = new Dictionary<string, PurchaseConceptData>();
        // Reads the file with code page 949. Empty numeric cells parse as 0, and the bonus rate
        // parses with the invariant culture so the decimal point does not depend on the device
        // locale. A duplicate ID makes Dictionary.Add throw.
        fgCSVReader.LoadFromResourceFile("Data/PurchaseConcept", System.Text.Encoding.GetEncoding(949), delegate (Dictionary<string, string> line) {
            var concept = new PurchaseConceptData
            {
                id = line["ID"],
                sequence = int.Parse(string.IsNullOrEmpty(line["순서"]) ? "0" : line["순서"]),
                title = line["이름"],
                description = line["내용"],
                baseGainAmount = int.Parse(string.IsNullOrEmpty(line["획득량"]) ? "0" : line["획득량"]),
                bonusGainAmountRate = float.Parse(string.IsNullOrEmpty(line["보너스"]) ? "0" : line["보너스"], System.Globalization.CultureInfo.InvariantCulture),
                totalGainAmount = int.Parse(string.IsNullOrEmpty(line["총합"]) ? "0" : line["총합"]),
                cost = int.Parse(string.IsNullOrEmpty(line["비용"]) ? "0" : line["비용"]),
                taxIncludingCost = int.Parse(string.IsNullOrEmpty(line["세금포함"]) ? "0" : line["세금포함"]),
                limitCount = int.Parse(string.IsNullOrEmpty(line["제한"]) ? "0" : line["제한"]),
            };
            this.concept.Add(concept.id, concept);
        });

        this.silverAmounts = new Dictionary<string, BigInteger>();

        foreach (KeyValuePair<string, PurchaseConceptData> data in this.concept)
        {
            if (data.Key.StartsWith("gold"))
            {
                // Rows whose sequence exceeds the number of slots are skipped.
                if (this.goldObjects.Count < data.Value.sequence)
                {
                    continue;
                }

                GameObject goldObject = this.goldObjects[data.Value.sequence - 1];

                // The "#,###" format adds thousands separators (1200 gives "1,200"), and a value
                // of 0 gives an empty string.
                goldObject.transform.Find("ProductsIMG/Price_Text").GetComponent<Text>().text = string.Format("{0:#,###}", data.Value.totalGainAmount);
                goldObject.transform.Find("Text").GetComponent<Text>().text = string.Format(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Unit_Cash"), data.Value.taxIncludingCost);

                // A positive limit shows the limited-sale label with the count, and zero hides it.
                if (data.Value.limitCount > 0)
                {
                    string str = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Shop_Sale_limited");
                    goldObject.transform.Find("ProductsIMG/Text_Onetime").GetComponent<Text>().text = string.Format(str, data.Value.limitCount.ToString());
                    goldObject.transform.Find("ProductsIMG/Text_Onetime").gameObject.SetActive(true);
                }
                else
                {
                    goldObject.transform.Find("ProductsIMG/Text_Onetime").gameObject.SetActive(false);
                }

                // Applies the sold-out look from the stored purchase count before the button is
                // wired.
                updatePurchaseState(data.Key, goldObject);

                // Each listener captures the ID of its own row.
                string key = data.Key;
                goldObject.transform.Find("BuyButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    purchaseGold(key);
                });
            }
            else if (data.Key.StartsWith("silver"))
            {
                if (this.silverObjects.Count < data.Value.sequence)
                {
                    continue;
                }

                GameObject silverObject = silverObjects[data.Value.sequence - 1];

                silverObject.transform.Find("Text_Purchases/Text_PurchaseCost").GetComponent<Text>().text = string.Format("{0:#,###}", data.Value.taxIncludingCost);

                string key = data.Key;
                silverObject.transform.Find("BuyButt").GetComponent<Button>().onClick.AddListener(() =>
                {
                    purchaseSilver(key);
                });

                // Silver offers start at zero until the first Update fills them.
                this.silverAmounts.Add(key, BigInteger.Zero);
            }
        }

        this.inAppPurchaser = this.gameObject.GetComponent<InAppPurchaser>();
        // Store results arrive in onInAppPurchaserCallback.
        this.inAppPurchaser.onCallback = this.onInAppPurchaserCallback;

        this.transform.Find("ScrollRect_Layout/Shop_Layout/ADPanel/ADPannelIMG/ADPlayButton").GetComponent<Button>().onClick.AddListener(this.onPurchaseAdClick);

        this.popupTitle = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Shop_Payment_Title");
        this.popupImage = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Payment");
        this.popupMessage = string.Empty;
    }

    void Update()
    {
        // Sums silver income per second over rooms with grade 1 or more.
        BigInteger incomePerSecondTotal = BigInteger.Zero;

        foreach (var room in GenericSingleton<GameManager>.instance.rooms)
        {
            RoomData roomData = room.GetRoomData();
            if (roomData.grade < 1)
            {
                continue;
            }

            incomePerSecondTotal += roomData.silverIncomePerSeconds;
        }

        // Pairs each silver slot with its list index and finds the silver row whose sequence minus
        // one equals that index. For example, income of 50 per second and a totalGainAmount of 600
        // give an offer of 30,000 silver.
        using (var enumerator = this.silverObjects.Select((silverObject, index) =>
        {
            return new
            {
                silverObject = silverObject,
                index = index
            };
        }).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;

                IEnumerable<PurchaseConceptData> conceptSeq = this.concept.Values.Where(concept =>
                {
                    return concept.id.StartsWith("silver") && (concept.sequence - 1) == item.index;
                });
                // A slot with no matching row keeps its previous text.
                if (conceptSeq.Count() == 0)
                {
                    continue;
                }

                PurchaseConceptData concept = conceptSeq.First();
                this.silverAmounts[concept.id] = incomePerSecondTotal * concept.totalGainAmount;

                item.silverObject.transform.Find("Text_Purchases").GetComponent<Text>().text = this.silverAmounts[concept.id].ToString(
                    GenericSingleton<GameSetting>.instance.symbolOfNumbers,
                    GenericSingleton<GameSetting>.instance.radixCount,
                    GenericSingleton<GameSetting>.instance.displaySymbolCount,
                    GenericSingleton<GameSetting>.instance.fractionalPartCount
                );
            }
        }

        // The ad becomes available once more than watchingAdDuration seconds have passed since
        // purchaseAdsTime. For example, with a 300-second duration and 120 seconds elapsed, the
        // waiting button shows 180 seconds left.
        if ((GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - GenericSingleton<GameManager>.instance.userData.purchaseAdsTime).TotalSeconds > this.watchingAdDuration)
        {
            this.transform.Find("ScrollRect_Layout/Shop_Layout/ADPanel/ADPannelIMG/ADPlayButton").gameObject.SetActive(true);
            this.transform.Find("ScrollRect_Layout/Shop_Layout/ADPanel/ADPannelIMG/ADWaitingButton").gameObject.SetActive(false);
        }
        else
        {
            this.transform.Find("ScrollRect_Layout/Shop_Layout/ADPanel/ADPannelIMG/ADPlayButton").gameObject.SetActive(false);
            this.transform.Find("ScrollRect_Layout/Shop_Layout/ADPanel/ADPannelIMG/ADWaitingButton").gameObject.SetActive(true);

            // ADtime is the moment the cooldown ends.
            this.ADtime = GenericSingleton<GameManager>.instance.userData.purchaseAdsTime.AddSeconds(this.watchingAdDuration);
            this.transform.Find("ScrollRect_Layout/Shop_Layout/ADPanel/ADPannelIMG/ADWaitingButton/Text").GetComponent<Text>().text = "광고 대기\n" + StringUtils.ToTimeString(this.ADtime - GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime);
        }
    }

    void updatePurchaseState(string itemKey, GameObject purchaseObject)
    {
        PurchaseConceptData concept = this.concept[itemKey];
        int purchaseCount = GenericSingleton<GameManager>.instance.userData.purchaseCount[itemKey];

        // A limitCount of 0 means unlimited. For example, a limit of 1 with one purchase hides the
        // buy text, disables the button and shows the sold-out image.
        bool isPurchaseable = (concept.limitCount == 0 || concept.limitCount > purchaseCount);
        purchaseObject.transform.Find("SoldOutIMG").gameObject.SetActive(!isPurchaseable);
        purchaseObject.transform.Find("BuyButton").GetComponent<Button>().enabled = isPurchaseable;
        purchaseObject.transform.Find("BuyButton/BuyText").gameObject.SetActive(isPurchaseable);
    }

    /// <summary>
    /// Exchanges gold for silver.
    /// </summary>
    void purchaseSilver(string key)
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

        if (!this.concept.ContainsKey(key))
        {
            return;
        }

        PurchaseConceptData purchaseConceptData = this.concept[key];

        int price = purchaseConceptData.taxIncludingCost;
        BigInteger totalGold = GenericSingleton<GameManager>.instance.userData.totalGold;
        // The gold balance is checked before confirmation. The silver granted is read from
        // silverAmounts only when the player confirms, so it reflects income at that moment.
        if (totalGold < price)
        {
            this.StartCoroutine(showPopupAndClose("Shop_Payment_Nomoney"));
            return;
        }

        this.popupMessage = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Shop_Payment_Confirm");
        GenericSingleton<GameManager>.instance.ShowCommonPopup(this.popupTitle, this.popupMessage, this.popupImage, false, false, () =>
        {
            GenericSingleton<GameManager>.instance.HideCommonPopup();
            this.lockPanel.SetActive(true);

            BigInteger totalSilverAmount = this.silverAmounts[key];

            // Gold is removed by adding the negated price.
            GenericSingleton<GameManager>.instance.userData.AddTotalGold(-price);
            GenericSingleton<GameManager>.instance.userData.AddTotalSilver(totalSilverAmount);

            // The gold-use record is saved first, and an autosave follows only if that save
            // succeeds.
            GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.GoldUse, null, (saveSuccess) =>
            {
                if (saveSuccess)
                {
                    GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave, null, null);
                }
            });

            // lockPanel stays raised until the result popup's button is pressed.
            this.StartCoroutine(this.showPopupAndClose("Shop_Payment_Ok"));
        }, null);
    }

    /// <summary>
    /// Starts a store purchase for a gold product. No balance check is made here.
    /// </summary>
    void purchaseGold(string key)
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

        if (!this.concept.ContainsKey(key))
        {
            return;
        }

        PurchaseConceptData purchaseConceptData = this.concept[key];

        this.popupMessage = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Shop_Payment_Confirm");
        GenericSingleton<GameManager>.instance.ShowCommonPopup(this.popupTitle, this.popupMessage, this.popupImage, false, false, () =>
        {
            GenericSingleton<GameManager>.instance.HideCommonPopup();
            this.lockPanel.SetActive(true);

            // The result comes back through onInAppPurchaserCallback.
            this.inAppPurchaser.buyProductId(key);
        }, null);
    }

    void onInAppPurchaserCallback(bool success, string productId, string receipt)
    {
        // A failed purchase or an unknown product shows the cancel popup, which also lowers
        // lockPanel.
        if (!success || !this.concept.ContainsKey(productId))
        {
            this.StartCoroutine(this.showPopupAndClose("Shop_Payment_Cancel"));
            return;
        }

        // Collects gold counters before and after the grant, plus receipt fields, for the InApp
        // save.
        var setValue = new Dictionary<string, string>();
        setValue.Add("Gold-Before-InApp", GenericSingleton<GameManager>.instance.userData.totalInAppGold.ToString());
        setValue.Add("Gold-Before-Max-InApp", GenericSingleton<GameManager>.instance.userData.maximumInAppGold.ToString());
        setValue.Add("Gold-Before-Gain", GenericSingleton<GameManager>.instance.userData.totalGainGold.ToString());

        PurchaseConceptData concept = this.concept[productId];
        int totalGainAmount = concept.totalGainAmount;
        GenericSingleton<GameManager>.instance.userData.AddTotalGold(totalGainAmount, true);

        // The purchase is counted before updatePurchaseState reads the count, so a product that
        // just reached its limit shows as sold out at once.
        GenericSingleton<GameManager>.instance.userData.Purchase(productId);
        // Indexes the gold slots by sequence, so this path expects a gold product.
        GameObject purchaseObject = this.goldObjects[concept.sequence - 1];
        this.updatePurchaseState(productId, purchaseObject);

        setValue.Add("Gold-After-InApp", GenericSingleton<GameManager>.instance.userData.totalInAppGold.ToString());
        setValue.Add("Gold-After-Max-InApp", GenericSingleton<GameManager>.instance.userData.maximumInAppGold.ToString());
        setValue.Add("Gold-After-Gain", GenericSingleton<GameManager>.instance.userData.totalGainGold.ToString());

        // The receipt is JSON with Store, TransactionID and Payload. Payload is itself a JSON
        // string and is parsed again.
        JObject receiptObject = JObject.Parse(receipt);
        setValue.Add("Store", (string)receiptObject["Store"]);
        setValue.Add("TransactionID", (string)receiptObject["TransactionID"]);

        JObject payload = JObject.Parse((string)receiptObject["Payload"]);
        // In the editor only the payload's "this" field is recorded.
        if (UnityEngine.Application.isEditor)
        {
            setValue.Add("Payload-this", (string)payload["this"]);
        }
        else if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            setValue.Add("Payload-signature", (string)payload["signature"]);

            // On Android the payload's "json" field is another nested JSON string holding the
            // order details.
            JObject jsonObject = JObject.Parse((string)payload["json"]);
            setValue.Add("Payload-json-orderId", (string)jsonObject["orderId"]);
            setValue.Add("Payload-json-packageName", (string)jsonObject["packageName"]);
            setValue.Add("Payload-json-productId", (string)jsonObject["productId"]);
            setValue.Add("Payload-json-purchaseTime", (string)jsonObject["purchaseTime"]);
            setValue.Add("Payload-json-purchaseState", (string)jsonObject["purchaseState"]);
            setValue.Add("Payload-json-purchaseToken", (string)jsonObject["purchaseToken"]);
        }
        else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }

        // Cost and amount are recorded on every platform.
        setValue.Add("Cost", concept.taxIncludingCost.ToString());
        setValue.Add("Amount", concept.totalGainAmount.ToString());

        // The InApp record is saved, followed by an autosave only on success.
        GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.InApp, setValue, (saveSuccess) =>
        {
            if (saveSuccess)
            {
                GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave, null, null);
            }
        });

        this.StartCoroutine(this.showPopupAndClose("Shop_Payment_Ok"));
    }

    void onPurchaseAdClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

        // If a rewarded video is ready, lockPanel is raised and the ad is shown. Otherwise an
        // informational popup with no action opens.
        if (Advertisement.IsReady(GameManager.advertisementRewardedVideoId))
        {
            this.lockPanel.SetActive(true);

            var options = new ShowOptions {
                resultCallback = HandleShowResult
            };

            Advertisement.Show(GameManager.advertisementRewardedVideoId, options);
        }
        else
        {
            string popupTitle = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Title");
            Sprite popupImage = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Ad");
            string popupMessage = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Description");

            GenericSingleton<GameManager>.instance.ShowCommonPopup(popupTitle, popupMessage, popupImage, false, false, null);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        // lockPanel is lowered for every result.
        this.lockPanel.SetActive(false);

        switch (result)
        {
            case ShowResult.Finished:
                // The integer Random.Range excludes its upper bound, so the reward is 1 to 10
                // gold.
                int randomGold = Random.Range(1, 11);
                {
                    string popupTitle = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_ShopAds_Title");
                    Sprite popupImage = TextureManager.loadAtlasOfSprite("AtlasIMG/UpDownRoom_Atlas|GoldCoin");
                    string popupMessage = randomGold + " " + GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_ShopAds_Description");

                    // The cooldown reset, ad count and gold are applied only when the popup's
                    // action runs.
                    GenericSingleton<GameManager>.instance.ShowCommonPopup(popupTitle, popupMessage, popupImage, false, true, () =>
                    {
                        GenericSingleton<GameManager>.instance.HideCommonPopup();

                        GenericSingleton<GameManager>.instance.userData.purchaseAdsTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
                        // The ad time is also stored as a string on its own key.
                        CloudPlayerPrefs.SetString("play", "purchaseAdsTime", GenericSingleton<GameManager>.instance.userData.purchaseAdsTime.ToString());

                        GenericSingleton<GameManager>.instance.userData.AddTotalWatchingAdCount(1);
                        GenericSingleton<GameManager>.instance.userData.AddTotalGold(new BigInteger(randomGold));
                        GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave, null, null);
                    });
                }
                break;
            // A skipped or failed ad grants nothing and leaves the cooldown unchanged.
            case ShowResult.Skipped:
                Debug.LogWarning("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    IEnumerator showPopupAndClose(string messageKey)
    {
        // Waits one frame, so the result popup opens on the frame after the caller hid the
        // confirmation popup.
        yield return null;

        this.popupMessage = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(messageKey);
        GenericSingleton<GameManager>.instance.ShowCommonPopup(this.popupTitle, this.popupMessage, this.popupImage, false, false, () =>
        {
            GenericSingleton<GameManager>.instance.HideCommonPopup();
            // Dismissing the result popup lowers lockPanel and ends the purchase flow.
            this.lockPanel.SetActive(false);
        });
    }
}
