/*
 * Runs a marketing screen with three slot reels that each roll a bonus multiplier of 2, 3 or 4:
 * one reel after a rewarded ad, one for idea and one for gold. Awake reads the costs and the
 * cooldown, and OnEnable parks reels that already hold a bonus. OnEnable also starts an
 * idle-scroll loop and a once-per-second refresh of button states. A click locks the screen and,
 * after an ad result or a confirmation popup, starts rollingSlotCoroutine. That coroutine picks
 * the rate, animates the reel to its stop, stores the rate and time in userData, reapplies room
 * upgrades and saves. The isDetermining flag on a reel keeps the idle loop off it while it rolls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

using System.Collections;
using System.Collections.Generic;

public class Marketing : MonoBehaviour
{
	/// <summary>
	/// Animator on this object; checkMarketingEnable sets its downOn and Sexydobal bools from the
	/// combined bonus rate.
	/// </summary>
	private Animator runningAnimation;

	[SerializeField] private Image beltImage;
	/// <summary>
	/// One slot reel: its button, a label that shows either the action name or a countdown, a cost
	/// label, and the renderer whose texture scrolls vertically to show the result.
	/// </summary>
	[SerializeField] private RollingSet rollingAds; [System.Serializable]
	public class RollingSet
	{
		public Button button;
		public Text text;
		public Text useText;

		public Renderer slot;

		/// <summary>
		/// Vertical texture offset of the material on the reel; the setter always writes x as 0.
		/// </summary>
		public float offset
		{
			get
			{
				return slot.material.mainTextureOffset.y;
			}
			set
			{
                slot.material.mainTextureOffset = new Vector2(0, value);
            }
		}

		/// <summary>
		/// True while rollingSlotCoroutine animates this reel, so rollingNonMarketingCoroutine
		/// leaves it alone.
		/// </summary>
		public bool isDetermining = false;
	}
	[SerializeField] private RollingSet rollingIdea;
	[SerializeField] private RollingSet rollingGold;

	[SerializeField] private GameObject popupReAds;
	[SerializeField] private GameObject lockPanel;

	/// <summary>
	/// Cooldown shared by all three reels, in seconds, counted from the last roll time stored for
	/// each reel.
	/// </summary>
	private int watchingAdsSeconds;
	private int useIdeaValue;
	private int useGoldValue;

	/// <summary>
	/// Set by onAdsClick and cleared by onReRolling, so the ads reel offers the re-roll popup after
	/// the first roll only.
	/// </summary>
	private bool isRolling;

	/// <summary>
	/// Lowest result the next ad roll may accept; rollingSlotCoroutine redraws until it reaches
	/// this value.
	/// </summary>
	float bonusRateByAds;

	/// <summary>
	/// Reel offset at which each multiplier shows. Keys are compared exactly, so looking up any
	/// rate other than 2, 3 or 4 throws KeyNotFoundException.
	/// </summary>
	Dictionary<float, float> slotStopOffsets = new Dictionary<float, float>(){
		{ 2.0f, .660f },
		{ 3.0f, .337f },
		{ 4.0f, .010f },
	};

	void Awake()
	{
		// The constant is in minutes, so a value of 60 gives 3600 seconds.
		watchingAdsSeconds = 60 * (int)GenericSingleton<ConstantValueManager>.instance["광고 시간(마케팅, 분)"];
		useIdeaValue = (int)GenericSingleton<ConstantValueManager>.instance["마케팅 적용 아이디어"];
		useGoldValue = (int)GenericSingleton<ConstantValueManager>.instance["마케팅 적용 골드"];

		this.runningAnimation = GetComponent<Animator>();

		// Asset name has the form "atlas|sprite" with a localized sprite name, so the banner image
		// follows the language.
		string imageAssetName = "AtlasIMG/Marketing_Atlas" + "|" + GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Marketing_Title");
		beltImage.sprite = TextureManager.loadAtlasOfSprite(imageAssetName);

		rollingIdea.useText.text = useIdeaValue.ToString();
		rollingGold.useText.text = useGoldValue.ToString();

		lockPanel.SetActive(false);
	}

	// Use this for initialization
	void OnEnable()
	{
		popupReAds.SetActive(false);

		checkMarketingEnable();

		// A rate above 1 means the reel already holds a bonus, so the reel is parked on that
		// result instead of idling; such a rate must be 2, 3 or 4.
		float rateValue = GenericSingleton<GameManager>.instance.userData.marketingAdsBonusRate;
		if (1.0f < rateValue)
		{
			rollingAds.offset = slotStopOffsets[rateValue];
		}

		rateValue = GenericSingleton<GameManager>.instance.userData.marketingIdeaBonusRate;
		if (1.0f < rateValue)
		{
			rollingIdea.offset = slotStopOffsets[rateValue];
		}

		rateValue = GenericSingleton<GameManager>.instance.userData.marketingGoldBonusRate;
		if (1.0f < rateValue)
		{
			rollingGold.offset = slotStopOffsets[rateValue];
		}


		StartCoroutine(checkMarketingEnableCoroutine());

		StartCoroutine(rollingNonMarketingCoroutine());
	}

	void OnDisable()
	{
		StopCoroutine(checkMarketingEnableCoroutine());
		StopCoroutine(rollingNonMarketingCoroutine());
	}

	/// <summary>
	/// Each frame, scrolls every reel that has no bonus and is not being rolled, at one third of a
	/// texture length per second; the offset keeps growing without a reset.
	/// </summary>
	private IEnumerator rollingNonMarketingCoroutine()
	{
		while (true)
		{
			if (!rollingAds.isDetermining && GenericSingleton<GameManager>.instance.userData.marketingAdsBonusRate <= 1.0f)
			{
				rollingAds.offset += Time.deltaTime / 3f;
			}

			if (!rollingIdea.isDetermining && GenericSingleton<GameManager>.instance.userData.marketingIdeaBonusRate <= 1.0f)
			{
				rollingIdea.offset += Time.deltaTime / 3f;
			}

			if (!rollingGold.isDetermining && GenericSingleton<GameManager>.instance.userData.marketingGoldBonusRate <= 1.0f)
			{
				rollingGold.offset += Time.deltaTime / 3f;
			}

			yield return null;
		}
	}

	private IEnumerator checkMarketingEnableCoroutine()
	{
		while (true)
		{
			checkMarketingEnable();

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Refreshes each reel's label and button state and the animator bools; it runs on enable,
	/// every second, and after each roll.
	/// </summary>
	private void checkMarketingEnable()
	{
		var curRealWorldTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
		var adsReadyTime = GenericSingleton<GameManager>.instance.userData.marketingAdsTime.AddSeconds(watchingAdsSeconds);
		var ideaReadyTime = GenericSingleton<GameManager>.instance.userData.marketingIdeaTime.AddSeconds(watchingAdsSeconds);
		var goldReadyTime = GenericSingleton<GameManager>.instance.userData.marketingGoldTime.AddSeconds(watchingAdsSeconds);

		// Seconds since each reel's last roll; a reel is ready once this strictly exceeds
		// watchingAdsSeconds.
		double diffTime_Ads = (curRealWorldTime - GenericSingleton<GameManager>.instance.userData.marketingAdsTime).TotalSeconds;
		double diffTime_Idea = (curRealWorldTime - GenericSingleton<GameManager>.instance.userData.marketingIdeaTime).TotalSeconds;
		double diffTime_Gold = (curRealWorldTime - GenericSingleton<GameManager>.instance.userData.marketingGoldTime).TotalSeconds;

		// With a 3600-second cooldown, an elapsed time of exactly 3600 still shows a countdown.
		// isExpansion enables the ad reel regardless of elapsed time.
		if (watchingAdsSeconds < diffTime_Ads || GenericSingleton<GameManager>.instance.userData.isExpansion)
		{
			rollingAds.button.enabled = true;
			rollingAds.button.GetComponent<CanvasGroup>().alpha = 1f;

			rollingAds.text.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Marketing_Button_Ads");
		}
		else
		{
			rollingAds.button.enabled = false;
			rollingAds.button.GetComponent<CanvasGroup>().alpha = .5f;

			rollingAds.text.text = StringUtils.ToTimeString(adsReadyTime - curRealWorldTime);
		}

		// The cooldown only picks the label here; whether the button is enabled comes from the
		// affordability check below.
		if (watchingAdsSeconds < diffTime_Idea)
		{
			rollingIdea.text.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Marketing_Button_Idea");
		}
		else
		{
			rollingIdea.text.text = StringUtils.ToTimeString(ideaReadyTime - curRealWorldTime);
		}

		// Example: with a cost of 100 and 99 idea held, the button is disabled and drawn at half
		// alpha.
		if (useIdeaValue <= GenericSingleton<GameManager>.instance.userData.totalIdea)
		{
			rollingIdea.button.enabled = true;
			rollingIdea.button.GetComponent<CanvasGroup>().alpha = 1f;
		}
		else
		{
			rollingIdea.button.enabled = false;
			rollingIdea.button.GetComponent<CanvasGroup>().alpha = .5f;
		}

		if (watchingAdsSeconds < diffTime_Gold)
		{
			rollingGold.text.text = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Marketing_Button_Gold");
		}
		else
		{
			rollingGold.text.text = StringUtils.ToTimeString(goldReadyTime - curRealWorldTime);
		}

		if (useGoldValue <= GenericSingleton<GameManager>.instance.userData.totalGold)
		{
			rollingGold.button.enabled = true;
			rollingGold.button.GetComponent<CanvasGroup>().alpha = 1f;
		}
		else
		{
			rollingGold.button.enabled = false;
			rollingGold.button.GetComponent<CanvasGroup>().alpha = .5f;
		}

		// A combined rate of 1 or less counts as no marketing bonus.
		bool bDownOn = (GenericSingleton<GameManager>.instance.userData.marketingAllBonusRate <= 1.0f);
		runningAnimation.SetBool("downOn", bDownOn );
		runningAnimation.SetBool("Sexydobal", !bDownOn );
	}

	public void onAdsClick()
	{
		GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);
		// Clearing and persisting isExpansion ends its cooldown bypass in checkMarketingEnable
		// after this click.
		GenericSingleton<GameManager>.instance.userData.isExpansion = false;
		CloudPlayerPrefs.SetString("play", "isExpansion", GenericSingleton<GameManager>.instance.userData.isExpansion.ToString());

		isRolling = true;

		lockPanel.SetActive(true);

		// While a dialog named "Marketing" plays, the floor is 4, so only a 4 is accepted.
		if(GenericSingleton<DialogManager>.instance.playingDialogs.ContainsKey("Marketing") )
        {
			bonusRateByAds = 4f;
        }
        else
        {
			bonusRateByAds = GenericSingleton<GameManager>.instance.userData.marketingAdsBonusRate;
		}
		

		// With an ad ready, the roll starts in HandleShowResult once the ad reports its result.
		if (Advertisement.IsReady(GameManager.advertisementRewardedVideoId))
		{
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;

			Advertisement.Show(GameManager.advertisementRewardedVideoId, options);
		}
		else
		{
			// No ad ready: while any dialog plays, the reel rolls without an ad; otherwise a popup
			// explains, and closing it unlocks the screen.
			if(0 < GenericSingleton<DialogManager>.instance.playingDialogs.Count)
			{
				StartCoroutine(rollingSlotCoroutine(rollingAds, bonusRateByAds));
			}
			else
			{
				GenericSingleton<GameManager>.instance.ShowCommonPopup(
					GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Title"),
					GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Description"),
					TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Ad"),
					false,
					false,
					() =>
					{
						lockPanel.SetActive(false);
						GenericSingleton<GameManager>.instance.HideCommonPopup();
					});
			}
			
		}
	}

	public void onIdeaClick()
	{
		GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

		GenericSingleton<GameManager>.instance.ShowCommonPopup(
			GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Marketing_Resource_Title"),
			GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Marketing_Resource_Description"),
			TextureManager.loadAtlasOfSprite("AtlasIMG/UpDownRoom_Atlas|FameCoin"),
			false,
			false,
			new CommonPopupManager.OnOkClickCallback(() =>
			{
				GenericSingleton<GameManager>.instance.HideCommonPopup();

				lockPanel.SetActive(true);

				// The cost is deducted only after the player confirms, and before the roll starts.
				GenericSingleton<GameManager>.instance.userData.AddTotalIdea(-useIdeaValue);

				// A floor of 2 accepts every possible result, so the draw in rollingSlotCoroutine
				// runs once.
				StartCoroutine(rollingSlotCoroutine(rollingIdea, 2f));
			}),
			null);
	}


	public void onGoldClick()
	{
		GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick);

		GenericSingleton<GameManager>.instance.ShowCommonPopup(
			GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Marketing_Resource_Title"),
			GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Marketing_Resource_Description"),
			TextureManager.loadAtlasOfSprite("AtlasIMG/UpDownRoom_Atlas|GoldCoin"),
			false,
			false,
			new CommonPopupManager.OnOkClickCallback(() =>
			{
				GenericSingleton<GameManager>.instance.HideCommonPopup();

				lockPanel.SetActive(true);

				GenericSingleton<GameManager>.instance.userData.AddTotalGold(-useGoldValue, false);

				StartCoroutine(rollingSlotCoroutine(rollingGold, 2f));
			}),
			null);
	}


	/// <summary>
	/// Clearing isRolling stops this second roll from offering the popup again; bonusRateByAds
	/// keeps the value set in onAdsClick.
	/// </summary>
	public void onReRolling()
	{
		isRolling = false;

		lockPanel.SetActive(true);

		popupReAds.SetActive(false);
		
		if (Advertisement.IsReady(GameManager.advertisementRewardedVideoId))
		{
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;

			Advertisement.Show(GameManager.advertisementRewardedVideoId, options);
		}
		else
		{
			// The screen is unlocked before the popup, and the popup's close handler unlocks it
			// again.
			lockPanel.SetActive(false);

			GenericSingleton<GameManager>.instance.ShowCommonPopup(
					GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Title"),
					GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Popup_Ads_Description"),
					TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Ad"),
					false,
					false,
					()=>
					{
						lockPanel.SetActive(false);
						GenericSingleton<GameManager>.instance.HideCommonPopup();
					});
		}
	}

	public void onReRollingCancel()
	{
		popupReAds.SetActive(false);
	}

	/// <summary>
	/// Only a finished ad counts toward the watched total and rolls the ads reel; a skipped or
	/// failed ad just unlocks the screen.
	/// </summary>
	void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				{
					GenericSingleton<GameManager>.instance.userData.AddTotalWatchingAdCount(1);
					
					StartCoroutine(rollingSlotCoroutine(rollingAds, bonusRateByAds));
				}
				break;
			case ShowResult.Skipped:
				{
					Debug.LogWarning("The ad was skipped before reaching the end.");

					lockPanel.SetActive(false);
				}
				break;
			case ShowResult.Failed:
				{
					Debug.LogError("The ad failed to be shown.");

					lockPanel.SetActive(false);
				}
				break;
		}
	}

	/// <summary>
	/// Rolls one reel to a result of at least beforeRateValue, then records it for that reel. The
	/// whole screen and main menu stay locked until the roll ends.
	/// </summary>
	private IEnumerator rollingSlotCoroutine(RollingSet rollingSet, float beforeRateValue)
	{
		rollingSet.isDetermining = true;
		yield return null;

		this.transform.root.GetComponent<MainMenu>().AllButtonEnabled = false;

		// Relative weights; they are normalized below, so they need not sum to 1.
		float rate2 = (float)GenericSingleton<ConstantValueManager>.instance["마케팅 2배 확률"];
		float rate3 = (float)GenericSingleton<ConstantValueManager>.instance["마케팅 3배 확률"];
		float rate4 = (float)GenericSingleton<ConstantValueManager>.instance["마케팅 4배 확률"];

		float rateValue;
		// While any dialog plays, the result is always 4.
		if (0 < GenericSingleton<DialogManager>.instance.playingDialogs.Count)
		{
			rateValue = 4f;
		}
		else
		{
			do
			{
				// Example: weights 0.6, 0.3 and 0.1 give cut points 0.6 and 0.9, so x = 0.75 gives
				// 3. With a floor of 3, a 2 is drawn again.
				float x = Random.value;
				if (x <= rate2 / (rate2 + rate3 + rate4))
				{
					rateValue = 2f;
				}
				else if (x <= (rate2 + rate3) / (rate2 + rate3 + rate4))
				{
					rateValue = 3f;
				}
				else
				{
					rateValue = 4f;
				}
			} while (rateValue < beforeRateValue);
		}
		float stopOffset = slotStopOffsets[rateValue];

		// Roll 2 seconds
		{
			float time = 0f;
			rollingSet.offset = 0f;
			while (time <= 2f)
			{
				time += Time.deltaTime;
				// Speeds up along time squared over 4, reaching offset 2 at two seconds; Lerp
				// clamps any frame overshoot.
				rollingSet.offset = Mathf.Lerp(0f, 2f, (time * time / 4f));

				yield return null;
			}
		}

		// Roll 1 seconds
		{
			float time = 0f;
			while (time <= 1f)
			{
				time += Time.deltaTime;
				// Scrolls at a steady two texture lengths per second, from 2 to 4.
				rollingSet.offset = Mathf.Lerp(2f, 4f, time);

				yield return null;
			}
		}

		// Roll until get result value
		{
			float time = 0f;
			while (time <= 3f)
			{
				time += Time.deltaTime;
				// Each frame closes a share of the remaining gap to 5 + stopOffset, so the reel
				// slows into the result over three seconds.
				rollingSet.offset = Mathf.Lerp(rollingSet.offset, 5f + stopOffset, Time.deltaTime * 2.5f);

				yield return null;
			}
		}

		// Differs from 5 + stopOffset by whole texture lengths, so with a repeating texture the
		// snap shows no jump.
		rollingSet.offset = stopOffset;

		rollingSet.isDetermining = false;
		yield return null;

		// Runs before the new time is recorded, so the countdowns update on the next one-second
		// refresh.
		checkMarketingEnable();

		// The time and rate are written only to the userData fields of the reel that rolled; each
		// time is also persisted as a string.
		if (rollingSet == rollingAds)
		{
			GenericSingleton<GameManager>.instance.userData.marketingAdsTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
			CloudPlayerPrefs.SetString("play", "marketingAdsTime", GenericSingleton<GameManager>.instance.userData.marketingAdsTime.ToString());
		
			GenericSingleton<GameManager>.instance.userData.SetMarketingAdsBonusRate(rateValue);
		}

		if (rollingSet == rollingIdea)
		{
			GenericSingleton<GameManager>.instance.userData.marketingIdeaTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
			CloudPlayerPrefs.SetString("play", "marketingIdeaTime", GenericSingleton<GameManager>.instance.userData.marketingIdeaTime.ToString());

			GenericSingleton<GameManager>.instance.userData.SetMarketingIdeaBonusRate(rateValue);
		}

		if (rollingSet == rollingGold)
		{
			GenericSingleton<GameManager>.instance.userData.marketingGoldTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
			CloudPlayerPrefs.SetString("play", "marketingGoldTime", GenericSingleton<GameManager>.instance.userData.marketingGoldTime.ToString());

			GenericSingleton<GameManager>.instance.userData.SetMarketingGoldBonusRate(rateValue);
		}

		// 전체 마케팅 적용을 위해 현재 레벨의 업그레이드를 한번 더 한다.
		foreach (Room room in GenericSingleton<GameManager>.instance.rooms)
		{
			room.GetRoomData().Upgrade( room.GetRoomData().level );
			room.UpdateInfoPanel();
			room.UpdateButtonText();
		}

		lockPanel.SetActive(false);

		this.transform.root.GetComponent<MainMenu>().AllButtonEnabled = true;

		// Autosave happens only after the rate, the times and the room upgrades are all in place.
		GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave, null, null);

		// After a first ad roll below 4, offers one more roll through onReRolling.
		if (rollingSet == rollingAds && isRolling && (GenericSingleton<GameManager>.instance.userData.marketingAdsBonusRate < 4f))
		{
			popupReAds.SetActive(true);
		}
	}
}
