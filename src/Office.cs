/*
 * Runs the office panel, where the player opens the report, opens the part-timer settings for the
 * highest bought floor, and hires random part-timers either with gold or by watching a rewarded
 * ad. Start builds a weighted table of concept ids and wires the buttons. OnEnable refreshes the
 * gold cost and which buttons can be used. Update hides the secretary while dialogs play and
 * drives the ad cooldown display. Both hire paths roll from the same table and show a result
 * popup, and the new part-timer, the gold charge or the ad timestamp are applied only in that
 * popup's OK callback, followed by a cloud save.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MassiveNumber;
using UnityEngine.Advertisements;

public class Office : MonoBehaviour
{
    /// <summary>
    /// Covers the panel while a rewarded ad is showing; it is hidden in Start and again when the ad
    /// result arrives or the ad is bypassed.
    /// </summary>
    [SerializeField]
    GameObject lockPanel;
    #region Buttons
    [SerializeField] Button buttonReport;
    [SerializeField] Button buttonPartTimerList;
    [SerializeField] Button buttonPartTimerGoldHire;
    [SerializeField] Button buttonPartTimerAdHire;
    /// <summary>
    /// Overlay on the ad-hire button during the cooldown, with textAdCoolTime showing the time
    /// left; Update toggles both every frame.
    /// </summary>
    [SerializeField] Image imageAdPanel;
    [SerializeField] Text textAdCoolTime;
    #endregion

    [SerializeField] GameObject reportPanel;

    /// <summary>
    /// Weighted roll table of part-timer concept ids: each id appears once per tenth of its pick-up
    /// rate, so a uniform pick from this list follows those rates.
    /// </summary>
    private List<int> gettingTable;

    /// <summary>
    /// Gold price of one hire, reread from the constants on every OnEnable.
    /// </summary>
    private int partTimerGoldCost;
    /// <summary>
    /// Ad cooldown in seconds, set once in Start.
    /// </summary>
    private int watchingAdDuration;

    private string parttimerHiringTitle;
    private string parttimerHiringConfirmDescription;
    private string parttimerHiringDescription;

    private void Start()
    {
        // The localized texts are cached once, so a language change after Start does not reach the
        // popups built from them.
        parttimerHiringTitle = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Parttimer_Hiring_Title");
        parttimerHiringConfirmDescription = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Parttimer_Hiring_Confirm_Description");
        parttimerHiringDescription = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Parttimer_Hiring_Description");
        
        // The constant is multiplied by 60 to get seconds, which matches the TotalSeconds
        // comparison in Update; for example, 5 becomes 300.
        watchingAdDuration = 60 * (int)GenericSingleton<ConstantValueManager>.instance["광고 시간(알바고용, 분)"];

        gettingTable = new List<int>();
        foreach (KeyValuePair<int, PartTimerConceptData> e in GenericSingleton<GameManager>.instance.userData.partTimerConcepts)
        {
            // The rate is scaled by 10 and truncated, so 2.5 gives 25 entries and 0.05 gives none,
            // and a concept below 0.1 can never be rolled. The hire methods index this list with
            // Random.Range(0, Count), so at least one concept must yield an entry.
            int stackCount = (int)(e.Value.pickUpRate_ * 10f);
            for(int i=0; i< stackCount; i++)
            {
                gettingTable.Add(e.Key);
            }
        }

        #region Button Events
        buttonReport.onClick.AddListener(OnShowReportClick);
        buttonPartTimerList.onClick.AddListener(OnPartTimerSettingClick);
        buttonPartTimerGoldHire.onClick.AddListener(OnGetPartTimerByGoldClick);
        buttonPartTimerAdHire.onClick.AddListener(OnGetPartTimerByAdClick);
        #endregion

        lockPanel.SetActive(false);
    }

    /// <summary>
    /// Runs each time the panel is activated, and goldPartTimer also calls it directly after a
    /// purchase so the gold button matches the new balance. On the first activation it runs before
    /// Start, which works because it uses none of the fields that Start sets.
    /// </summary>
    private void OnEnable()
    {
        partTimerGoldCost = (int)GenericSingleton<ConstantValueManager>.instance["직원 구매 금화"];

        int maxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought();

        // A maximum floor of 0 means there is no room to configure. The button is dimmed through
        // its CanvasGroup, and its Button component is disabled so it ignores clicks.
        if (maxFloor == 0)
        {
            buttonPartTimerList.GetComponent<CanvasGroup>().alpha = 0.5f;
            buttonPartTimerList.enabled = false;
        }
        else
        {
            buttonPartTimerList.GetComponent<CanvasGroup>().alpha = 1f;
            buttonPartTimerList.enabled = true;
        }

        // The balance is checked only when the panel is enabled, so OnGetPartTimerByGoldClick
        // checks it again at click time.
        if (GenericSingleton<GameManager>.instance.userData.totalGold < partTimerGoldCost)
        {
            buttonPartTimerGoldHire.GetComponent<CanvasGroup>().alpha = 0.5f;
            buttonPartTimerGoldHire.enabled = false;
        }
        else
        {
            buttonPartTimerGoldHire.GetComponent<CanvasGroup>().alpha = 1f;
            buttonPartTimerGoldHire.enabled = true;
        }
    }

    DateTime ADtime;
    void Update()
    {
        // The three children are looked up by name every frame. Any playing dialog hides them, and
        // otherwise they are shown; the activeSelf checks avoid calling SetActive every frame.
        GameObject secretary = transform.Find("Secretary").gameObject;
        GameObject guideMent = transform.Find("GuideMent ").gameObject;
        GameObject balloonImage = transform.Find("Image_Ballon").gameObject;
        if (GenericSingleton<DialogManager>.instance.playingDialogs.Count > 0)
        {
            if (secretary.activeSelf) secretary.SetActive(false);
            if (guideMent.activeSelf) guideMent.SetActive(false);
            if (balloonImage.activeSelf) balloonImage.SetActive(false);
        }
        else
        {
            if (!secretary.activeSelf) secretary.SetActive(true);
            if (!guideMent.activeSelf) guideMent.SetActive(true);
            if (!balloonImage.activeSelf) balloonImage.SetActive(true);
        }

        // The ad button unlocks once more than watchingAdDuration seconds have passed since the
        // last ad hire, or whenever the button carries a Canvas component. For example, with 300 s
        // and 180 s elapsed, the overlay stays on and shows 120 s left.
        if ((GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime - GenericSingleton<GameManager>.instance.userData.officeAdsTime).TotalSeconds > watchingAdDuration || buttonPartTimerAdHire.GetComponent<Canvas>() != null)
        {
            buttonPartTimerAdHire.enabled = true;
            imageAdPanel.gameObject.SetActive(false);
        }
        else
        {
            buttonPartTimerAdHire.enabled = false;
            imageAdPanel.gameObject.SetActive(true);

            // ADtime is the moment the cooldown ends, and the remaining span is reformatted every
            // frame.
            ADtime = GenericSingleton<GameManager>.instance.userData.officeAdsTime.AddSeconds(watchingAdDuration);
            textAdCoolTime.text = StringUtils.ToTimeString(this.ADtime - GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime);
        }
    }

    private void OnPartTimerSettingClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

        // Opens the settings for the room on the highest bought floor, the same value OnEnable
        // checks to enable this button.
        GenericSingleton<GameManager>.instance.ShowPartTimerSetting(gameObject, GenericSingleton<GameManager>.instance.userData.GetRoomData(GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought()));
    }

    /// <summary>
    /// Checks gold first, then free slots, each with its own error popup, and only then asks for
    /// confirmation. The purchase itself happens in goldPartTimer once OK is pressed.
    /// </summary>
    private void OnGetPartTimerByGoldClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

        if (GenericSingleton<GameManager>.instance.userData.totalGold < partTimerGoldCost)
        {
            Sprite popupIcon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Hire");
            string popupContent = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Office_Gold_Nomoney");
            GenericSingleton<GameManager>.instance.ShowCommonPopup(parttimerHiringTitle, popupContent, popupIcon, false, false);

            return;
        }

        // Slots count as full when the number of all owned part-timers reaches partTimerSlotCount.
        if (GenericSingleton<GameManager>.instance.userData.GetAllPartTimerCount() >= GenericSingleton<GameManager>.instance.userData.partTimerSlotCount)
        {
            Sprite popupIcon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Hire");
            string popupContent = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Office_Gold_Noslot");
            GenericSingleton<GameManager>.instance.ShowCommonPopup(parttimerHiringTitle, popupContent, popupIcon, false, false);

            return;
        }

        {
            Sprite popupIcon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Hire");
            GenericSingleton<GameManager>.instance.ShowCommonPopup(parttimerHiringTitle, parttimerHiringConfirmDescription, popupIcon, false, false,
                new CommonPopupManager.OnOkClickCallback(() =>
                {
                    // The confirm popup is closed before goldPartTimer opens the result popup.
                    GenericSingleton<GameManager>.instance.HideCommonPopup();
                    goldPartTimer();
                }), null);
        }
    }

    private void OnGetPartTimerByAdClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

        // While a dialog is playing, a full slot list leads straight to advertisementPartTimer
        // instead of the error popup, and the ad is not shown.
        if (GenericSingleton<GameManager>.instance.userData.GetAllPartTimerCount() >= GenericSingleton<GameManager>.instance.userData.partTimerSlotCount)
        {
            // show error popup.
            if (GenericSingleton<DialogManager>.instance.playingDialogs.Count > 0)
            {
                lockPanel.SetActive(false);

                this.advertisementPartTimer();
            }
            else
            {
                Sprite popupIcon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_ADHire");
                string popupContent = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Office_Gold_Noslot");
                GenericSingleton<GameManager>.instance.ShowCommonPopup(parttimerHiringTitle, popupContent, popupIcon, false, false);
            }

            return;
        }


        // lockPanel stays up until HandleShowResult runs.
        if (Advertisement.IsReady(GameManager.advertisementRewardedVideoId))
        {
            lockPanel.SetActive(true);
            Advertisement.Show(GameManager.advertisementRewardedVideoId, new ShowOptions { resultCallback = HandleShowResult });
        }
        else
        {
            // As with full slots, a playing dialog turns an ad that is not ready into an immediate
            // hire.
            if (GenericSingleton<DialogManager>.instance.playingDialogs.Count > 0)
            {
                lockPanel.SetActive(false);
                this.advertisementPartTimer();
            }
            else
            {
                string popupTitle = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Title");
                Sprite popupIcon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Ad");
                string popupContent = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Description");
                GenericSingleton<GameManager>.instance.ShowCommonPopup(popupTitle, popupContent, popupIcon, false, false);
            }
        }
    }

    /// <summary>
    /// Always hides lockPanel first. While a dialog is playing, every result, including a skipped
    /// or failed ad, grants the hire; otherwise only Finished does, and the other results are just
    /// logged.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        lockPanel.SetActive(false);
        if (GenericSingleton<DialogManager>.instance.playingDialogs.Count > 0)
        {
            this.advertisementPartTimer();

        }
        else
        {
            switch (result)
            {
                case ShowResult.Finished:
                    this.advertisementPartTimer();
                    break;
                case ShowResult.Skipped:
                    Debug.LogWarning("The ad was skipped before reaching the end.");
                    break;
                case ShowResult.Failed:
                    Debug.LogError("The ad failed to be shown.");
                    break;
            }

        }
    }

    private void OnShowReportClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

        // The panel is activated before its Business component is looked up, because
        // GetComponentInChildren skips inactive objects by default.
        reportPanel.SetActive(true);
        reportPanel.GetComponentInChildren<Business>().updateAllPanels();
    }

    /// <summary>
    /// Rolls a concept from gettingTable, sets its level with the gold-hire rates and shows the
    /// result. Nothing is charged until that popup's OK callback runs.
    /// </summary>
    private void goldPartTimer()
    {
        PartTimerData newPt = new PartTimerData(gettingTable[UnityEngine.Random.Range(0, gettingTable.Count)]);
        newPt.SetLevelWithGoldRate();

        Sprite popupIcon = TextureManager.loadAtlasOfSprite("AtlasIMG/parttimer_atlas|" + newPt.concept.icon_);
        string name = null;
        // Korean players see the Korean name and every other language the English one; the name
        // and level fill the two placeholders of the hiring description.
        if (GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean)
        {
            name = newPt.concept.koreanName_;
        }
        else
        {
            name = newPt.concept.englishName_;
        }

        // The OK callback captures this clone and adds it to the inventory, so newPt only supplies
        // the popup text.
        PartTimerData cloneNewPt = newPt.Clone();
        GenericSingleton<GameManager>.instance.ShowCommonPopup(parttimerHiringTitle, string.Format(parttimerHiringDescription, name, newPt.level), popupIcon, true, true,
                () =>
                {
                    GenericSingleton<GameManager>.instance.HideCommonPopup();
                    GenericSingleton<GameManager>.instance.AddPartTimerToInventory(cloneNewPt);
                    
                    // Gold is deducted after the part-timer is added, and then OnEnable reruns to
                    // dim the gold button if the balance fell below the cost.
                    GenericSingleton<GameManager>.instance.userData.AddTotalGold(-partTimerGoldCost);
                    this.OnEnable();

                    // The GoldUse save goes first, and the autosave is requested only if that save
                    // reports success.
                    GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.GoldUse, null, saveSuccess =>
                    {
                        if (saveSuccess)
                        {
                            GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave);
                        }
                    });
                });
    }

    /// <summary>
    /// Same roll as goldPartTimer, but with the ad-hire level rates and no gold cost.
    /// </summary>
    private void advertisementPartTimer()
    {
        PartTimerData newPt = new PartTimerData(gettingTable[UnityEngine.Random.Range(0, gettingTable.Count)]);
        newPt.SetLevelWithAdsRate();

        Sprite popupIcon = TextureManager.loadAtlasOfSprite("AtlasIMG/parttimer_atlas|" + newPt.concept.icon_);
        string name = null;
        if (GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean)
        {
            name = newPt.concept.koreanName_;
        }
        else
        {
            name = newPt.concept.englishName_;
        }

        PartTimerData cloneNewPt = newPt.Clone();
        GenericSingleton<GameManager>.instance.ShowCommonPopup(parttimerHiringTitle, string.Format(parttimerHiringDescription, name, newPt.level), popupIcon, true, true,
                () =>
                {
                    GenericSingleton<GameManager>.instance.HideCommonPopup();
                    // The cooldown starts when this OK is pressed and uses server time. The
                    // timestamp is stored as a string, and Update measures the elapsed time from
                    // it.
                    GenericSingleton<GameManager>.instance.userData.officeAdsTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
                    CloudPlayerPrefs.SetString("play", "officeAdsTime", GenericSingleton<GameManager>.instance.userData.officeAdsTime.ToString());

                    GenericSingleton<GameManager>.instance.userData.AddTotalWatchingAdCount(1);
                    GenericSingleton<GameManager>.instance.AddPartTimerToInventory(cloneNewPt);

                    GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave);
                });
    }
}
