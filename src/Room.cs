/*
 * Drives one floor ("room") of a tower-style idle game: it binds a RoomData record from the user
 * data to the floor's UI, handles buying and upgrading, and resolves pending orders for rewards.
 * Init runs from UpdateFrame until the GameManager is ready, then creates a per-room
 * RoomStateMachineManager that UpdateFrame ticks from then on. Orders are shown as a stack of
 * "Crap_Image_N" children whose active count mirrors roomData.currentOrderCount. Player taps and
 * the WorkingPartTimer coroutine both resolve orders through OnOrderClick, which only acts in the
 * Normal or Complain state. Floors are grouped into sections of six, and the lowest grade in a
 * section sets the frame skin and the section multiplier passed to RoomData.Upgrade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using MassiveNumber;

public class Room : MonoBehaviour
{
	#region Color for actual Loop Panel
	
	public Color floorStateNormalColor = new Color32(0, 0, 0, 0);
	public Color floorStateComplainColor = new Color32(255, 0, 0, 255);
	public Color floorStateBlackOutColor = new Color32(0, 0, 0, 255);

	public Color sliderOrderNormalColor = new Color32(255, 89, 69, 255);
	public Color sliderOrderHighlightColor = new Color32(255, 180, 69, 255);

	public Color sliderNormalColor = new Color32(67, 251, 98, 255);
	public Color sliderHighlightColor = new Color32(251, 162, 67, 255);

	#endregion

	#region Info

	/// <summary>
	/// Inspector-set floor number; Init uses it to fetch this room's RoomData, GetSection maps it
	/// to a six-floor section, and it names the state machine object.
	/// </summary>
	[Header("Info")]
	public int floor = 0000;
	public Image floorCover = null;
	public Image floorImage = null;
	public Image floorState = null;

	#endregion

	#region Logics

	/// <summary>
	/// One entry per order slot, filled in Init from the children "Inside_State/Crap_Image_1" to
	/// "_N" with N equal to the room's maximumOrderCount_; index i is the (i+1)-th pending order
	/// from the bottom.
	/// </summary>
	private GameObject[] orderObject;
	/// <summary>
	/// Found by name ("GamePanel") in Init and handed to the part-timer settings dialog as its
	/// parent panel.
	/// </summary>
	private GameObject gameMainPanel;

	/// <summary>
	/// Set as the very last step of Init; UpdateFrame keeps retrying Init while it is false, and
	/// WorkingPartTimer waits for it before starting its timers.
	/// </summary>
	private bool isInit = false;
	/// <summary>
	/// Copy of currentOrderCount taken by UpdateOrderDisplay; randomCrapImageSet and scaleAnimation
	/// use it to find the top order and the next free slot.
	/// </summary>
	private int crapCount = 0;
	/// <summary>
	/// preGrade and preStar cache the grade and star last used to size sliderGrade, so
	/// UpdateInfoPanel only recomputes the range when one of them changes.
	/// </summary>
	private int preGrade = 0;
	/// <summary>
	/// Starts at -1, which no real star count matches, so the first UpdateInfoPanel call always
	/// sets the slider range.
	/// </summary>
	private int preStar = -1;

	private RoomData roomData;
	/// <summary>
	/// Created in Init and owned by this room; while it is null, SetState and
	/// OccurEventActionMessage do nothing and IsCurrState/IsPrevState return false.
	/// </summary>
	private RoomStateMachineManager m_stateMachineManager = null;

	#region InspectorFields

	#region Npc and Slot

	[Header("Npc and Slot")]
	[SerializeField]
	private List<Image> npcImages = null;
	[SerializeField]
	private List<Image> partTimerImage = null;

	#endregion

	#region Buy

	[Header("Buy")]
	[SerializeField]
	private Button buttonBuy = null;
	[SerializeField]
	private Text textBuyCoin = null;
	[SerializeField]
	private Text textBuyPower = null;
	[SerializeField]
	private Image buyImage = null;

	#endregion

	#region Upgrade

	[Header("Upgrade")]
	[SerializeField]
	private Button buttonUpgrade = null;
	[SerializeField]
	private Text textUpgradeCoin = null;
	[SerializeField]
	private Text textUpgradePower = null;
	[SerializeField]
	private Image upgradeImage = null;

	/// <summary>
	/// Its "Room_Fx_Play" bool is set after a grade increase or a section skin change; OnDisable
	/// hides upgradeBlinkImage by making it fully transparent.
	/// </summary>
	[SerializeField]
	private Animator upgradeBlink = null;
	[SerializeField]
	private Image upgradeBlinkImage = null;

	#endregion

	#region Grade

	[Header("Grade")]
	[SerializeField]
	private Text textFloor = null;
	[SerializeField]
	private Image[] imageStars = null;
	[SerializeField]
	private Slider sliderGrade = null;
	[SerializeField]
	private Text textLevel = null;
	[SerializeField]
	private Image gradeImage = null;

	/// <summary>
	/// Indexed by grade - 1, so it needs at least as many entries as the highest grade; grade 0
	/// would index -1.
	/// </summary>
	[SerializeField]
	private Color[] textFloorColors = null;

	#endregion

	#region Order

	[Header("Order")]
	[SerializeField]
	private Image imageSatisfaction = null;
	[SerializeField]
	private Image orderImage = null;

	[SerializeField]
	private Animator ptOrderAnimator = null;
	/// <summary>
	/// One slider shared by all part-timer slots; WorkingPartTimer writes it for each slot in turn,
	/// so the last slot it visits decides what is shown.
	/// </summary>
	[SerializeField]
	private Slider ptOrderSlider = null;
	public GameObject coinAnimation = null;
	/// <summary>
	/// Ranges from 0 to maximumOrderCount_ (set in Init) and shows the number of pending orders.
	/// </summary>
	public Slider sliderOrder = null;

	#endregion

	#region Income

	[Header("Income")]
	[SerializeField]
	private Image productionImage = null;
	[SerializeField]
	private Text textCoinMakingTime = null;
	public Slider sliderCoinMaking = null;

	#endregion

	#endregion

	#endregion

	/// <summary>
	/// Plays the click effect and opens the part-timer settings for this room under the main game
	/// panel.
	/// </summary>
	public void OnPartTimerSettingClick()
	{
		GenericSingleton<EffectPlayer>.instance.Play (GenericSingleton<GameSetting>.instance.effectCommonClick);
		GenericSingleton<GameManager>.instance.ShowPartTimerSetting (this.gameMainPanel, roomData);
	}

	/// <summary>
	/// Buying moves a level-0 room straight to the bulk-purchase level, e.g. bulk 10 makes it level
	/// 10. After that it refreshes which floors the menu shows and records this floor as the
	/// highest bought one.
	/// </summary>
	public void OnClickBuy() {
		GenericSingleton<EffectPlayer>.instance.Play (GenericSingleton<GameSetting>.instance.effectRoomBuy);

        UpgradeRoom(GenericSingleton<GameSetting>.instance.bulkPurchase);

        GenericSingleton<GameManager>.instance.gamePanelMenu.UpdateActiveOfFloors();
        GenericSingleton<GameManager>.instance.userData.SetMaximumBuyRoomFloor(GetRoomData().floor);

		// Hides the first ten order images by path, regardless of maximumOrderCount_, so each
		// child "Inside_State/Crap_Image_1" to "_10" must exist or Find returns null and this
		// throws.
		for (int i = 1; i <= 10; i++) {
			transform.Find("Inside_State/Crap_Image_" + i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unlike buying, the target level is relative: level 12 with bulk 10 asks UpgradeRoom for
	/// level 22.
	/// </summary>
	public void OnClickUpgrade() {
		GenericSingleton<EffectPlayer>.instance.Play (GenericSingleton<GameSetting>.instance.effectRoomUpgrade);

        UpgradeRoom(roomData.level + GenericSingleton<GameSetting>.instance.bulkPurchase);
	}

    /// <summary>
    /// Takes the target level, not a step. Only silver is subtracted here; power is only checked
    /// against totalFreePower, and UpdateTotalFreePower runs after the upgrade. If the bulk setting
    /// is not 1, 10 or 50, or either resource is short, it returns before changing anything.
    /// </summary>
    public void UpgradeRoom(int level)
    {
        if (GenericSingleton<GameSetting>.instance.bulkPurchase == 1 && GenericSingleton<GameManager>.instance.userData.totalSilver >= roomData.upgradeSilverCost && GenericSingleton<GameManager>.instance.userData.totalFreePower >= roomData.upgradePowerCost)
            GenericSingleton<GameManager>.instance.userData.AddTotalSilver(-roomData.upgradeSilverCost);
        else if (GenericSingleton<GameSetting>.instance.bulkPurchase == 10 && GenericSingleton<GameManager>.instance.userData.totalSilver >= roomData.upgradeSilverCostx10 && GenericSingleton<GameManager>.instance.userData.totalFreePower >= roomData.upgradePowerCostx10)
            GenericSingleton<GameManager>.instance.userData.AddTotalSilver(-roomData.upgradeSilverCostx10);
        else if (GenericSingleton<GameSetting>.instance.bulkPurchase == 50 && GenericSingleton<GameManager>.instance.userData.totalSilver >= roomData.upgradeSilverCostx50 && GenericSingleton<GameManager>.instance.userData.totalFreePower >= roomData.upgradePowerCostx50)
            GenericSingleton<GameManager>.instance.userData.AddTotalSilver(-roomData.upgradeSilverCostx50);
        else
            return;

        // The section minimum is read before the upgrade so that a rise caused by this room's
        // grade increase can be detected afterwards.
        var minGrade = GetSectionMinGrade();

        int originGrade = roomData.grade;

        roomData.Upgrade(level, minGrade);

        GenericSingleton<GameManager>.instance.userData.UpdateTotalFreePower();

        // After a grade increase, if this room was the one holding the section minimum down and
        // the minimum rose, the whole section gets a new multiplier and skin; otherwise only this
        // room blinks.
        if (originGrade < roomData.grade)
        {
            if (minGrade < GetSectionMinGrade())
            {
                UpdateMultiplyWithSkin();
            }
            else
            {
                upgradeBlink.SetBool("Room_Fx_Play", true);
            }
        }

        // The info panel and button texts are refreshed after the data changes, so the new level
        // and next costs are shown.
        UpdateInfoPanel();
        UpdateButtonText();
    }

    /// <summary>
    /// Returns the lowest grade among the six rooms of this floor's section. Section s covers
    /// floors 6s-5 to 6s, e.g. floor 9 is section 2 and reads floors 7 to 12.
    /// </summary>
    public int GetSectionMinGrade()
    {
        List<RoomData> roomDatas = new List<RoomData>();

        int currentSection = GetSection(floor);
        for (int i = 0; i < 6; ++i)
            roomDatas.Add(GenericSingleton<GameManager>.instance.userData.GetRoomData(i + (currentSection * 6) - 6 + 1));

        // Seeded from the first room, so the loop below only has to lower it.
        int min = roomDatas[0].grade;

        for (int i = 0; i < 6; ++i)
        {
            if (roomDatas[i].grade < min)
            {
                min = roomDatas[i].grade;
            }
        }

        return min;
    }

    /// <summary>
    /// Reskins rooms 0 to 29 of GameManager.rooms, so that array must hold at least 30 rooms.
    /// </summary>
    public static void SetAllSectionSkin()
    {
        for (int i = 0; i < 30; ++i)
        {
            GenericSingleton<GameManager>.instance.rooms[i].SetSectionSkin();
        }
    }

    /// <summary>
    /// Works on the first six Room components found under this room's parent in hierarchy order. It
    /// recomputes each one's multiplier and then reskins it with the blink effect.
    /// </summary>
    public void UpdateMultiplyWithSkin()
    {
        Room[] rooms = transform.parent.GetComponentsInChildren<Room>();

        for (int i = 0; i < 6; ++i)
        {
            rooms[i].SetSectionMultiply();
            rooms[i].SetSectionSkin(true);
        }
    }

    /// <summary>
    /// Calls Upgrade again with the current level, so only the section-grade input changes, then
    /// refreshes the UI to show the new output and costs.
    /// </summary>
    public void SetSectionMultiply()
    {
        roomData.Upgrade(roomData.level, GetSectionMinGrade());

        UpdateInfoPanel();
        UpdateButtonText();
    }

    /// <summary>
    /// Chooses the "frame" sprite from the section's minimum grade (1 to 4); any other value keeps
    /// the current sprite. isAnim also starts the blink animation.
    /// </summary>
    public void SetSectionSkin(bool isAnim = false)
    {
        if (isAnim)
        {
            upgradeBlink.SetBool("Room_Fx_Play", true);
        }

        if (GetSectionMinGrade() == 1)
        {
            transform.Find("frame").GetComponent<Image>().sprite = TextureManager.loadAtlasOfSprite("AtlasIMG/UpDownRoom_Atlas|UPFloor_Open");
        }
        else if (GetSectionMinGrade() == 2)
        {
            transform.Find("frame").GetComponent<Image>().sprite = TextureManager.loadAtlasOfSprite("AtlasIMG/Roomside_Atlas|Roomside_Silver");
        }
        else if (GetSectionMinGrade() == 3)
        {
            transform.Find("frame").GetComponent<Image>().sprite = TextureManager.loadAtlasOfSprite("AtlasIMG/Roomside_Atlas|Roomside_Gold");
        }
        else if (GetSectionMinGrade() == 4)
        {
            transform.Find("frame").GetComponent<Image>().sprite = TextureManager.loadAtlasOfSprite("AtlasIMG/Roomside_Atlas|Roomside_plat");
        }
    }

    /// <summary>
    /// Maps floors to six-floor sections: 1–6 is 1, 7–12 is 2, up to 25–30 is 5. Any floor at or
    /// below 6, including 0 or negative values, gives 1; floors above 30 give 0.
    /// </summary>
    public int GetSection(int floor)
    {   
        if (floor <= 6)
            return 1;
        else if (7 <= floor && floor <= 12)
            return 2;
        else if (13 <= floor && floor <= 18)
            return 3;
        else if (19 <= floor && floor <= 24)
            return 4;
        else if (25 <= floor && floor <= 30)
            return 5;

        return 0;
    }
	
	/// <summary>
	/// Sizes sliderGrade to the level band of the current star, then fills texts, stars, colours
	/// and grade-based sprites. The band comes from gradeConceptDatas[grade].stars_, a lookup from
	/// star index to the highest level of that star.
	/// </summary>
	public void UpdateInfoPanel() {
		if(roomData.grade != this.preGrade || roomData.star != this.preStar) {

			// At star 0 the band starts right after the previous grade's last star: grade 1 starts
			// at 1, otherwise it takes the highest star key of grade - 1 and adds 1 to its level.
			if (roomData.star == 0)
			{
				if (roomData.grade == 1)
				{
					sliderGrade.minValue = 1;
				}
				else
				{
					int prevStar = roomData.gradeConceptDatas[roomData.grade - 1].stars_.Keys.Max(key => key);
					sliderGrade.minValue = roomData.gradeConceptDatas[roomData.grade - 1].stars_[prevStar] + 1;
				}
			}
			else
			{
				// Within a grade the band starts one level above the previous star's maximum; e.g.
				// if star 1 ends at 20 and star 2 ends at 35, star 2 shows 21 to 35.
				sliderGrade.minValue = roomData.gradeConceptDatas[roomData.grade].stars_[roomData.star - 1] + 1;
			}

			sliderGrade.maxValue = roomData.gradeConceptDatas [roomData.grade].stars_ [roomData.star];
			preGrade = roomData.grade;
			preStar = roomData.star;
		}
		// Clamped to the band maximum so a level past the current star's cap shows a full slider.
		sliderGrade.value = Mathf.Min(roomData.level, (int)sliderGrade.maxValue);

		textLevel.text = roomData.level.ToString ();

		string textHourUnit = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue ("Unit_Time_Hour");
		string textMinuteUnit = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue ("Unit_Time_Minute");
		string textSecondUnit = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue ("Unit_Time_Second");
		string textSilverUnit = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue ("Unit_Silver");
		string textTime = string.Empty;
		// Formats the income period in whole seconds, leaving out zero hours or minutes but always
		// showing seconds, e.g. 3725 gives 1 h 2 min 5 s and 45 gives 45 s, using the localized
		// unit strings.
		int incomeFrequency = (int)roomData.silverIncomeFrequency;
		if (incomeFrequency / 3600 > 0)
			textTime += (incomeFrequency / 3600).ToString () + textHourUnit;
		if ((incomeFrequency % 3600) / 60 > 0)
			textTime += ((incomeFrequency % 3600) / 60).ToString () + textMinuteUnit;
		textTime += (incomeFrequency % 60).ToString () + textSecondUnit;

		// When the order queue is full, the income text shows 0 silver per period.
		if(roomData.currentOrderCount >= roomData.roomConceptData.maximumOrderCount_) {
			textCoinMakingTime.text = "0" + textSilverUnit + " / " + textTime;
		} else {
			textCoinMakingTime.text = roomData.silverIncomePerFrequency.ToString (GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount) + textSilverUnit + " / " + textTime;
		}

		// set gradeStar
		for (int i = 0; i < imageStars.Length; i++) {
			// Shows the first `star` star images and hides the rest.
			if (i < roomData.star) {
				imageStars[i].gameObject.SetActive(true);
			} else {
				imageStars[i].gameObject.SetActive(false);
			}
		}

		// set color by level
		textFloor.color = textFloorColors[roomData.grade - 1];
		textLevel.color = textFloorColors[roomData.grade - 1];

		if(gradeImage != null) {
			// These sprite names end in the grade number, so the atlases need one sprite per
			// grade.
			gradeImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("FloorPanel_" + roomData.grade);
		}
		if(orderImage != null) {
			orderImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Emotion_Gauge_" + roomData.grade);
		}
		if(productionImage != null) {
			productionImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Gain_Gauge_" + roomData.grade);
		}
		if(buyImage != null) {
			buyImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Upgrade_Btn_Frame_" + roomData.grade);
		}
		if(upgradeImage != null) {
			upgradeImage.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Upgrade_Btn_Frame_" + roomData.grade);
		}

		// Shows the room's power use as a negative number using the shared big-number format
		// settings.
		transform.Find("frame/Open/Total_Bg/TotalUsingPower").GetComponent<Text>().text = "-" + roomData.consumePower.ToString (GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
	}
	
	/// <summary>
	/// Binds the room to its RoomData and sets up the order objects, state machine, listeners and
	/// first display. If GameManager is not ready it logs an error and leaves isInit false, so the
	/// next UpdateFrame call tries again.
	/// </summary>
	public void Init() {
		if(GenericSingleton<GameManager>.instance.IsInit == false) {
			Debug.LogError("room " + floor + " : init fail");
			return;
		}

		roomData = GenericSingleton<GameManager>.instance.userData.GetRoomData (floor);

		// set npc image
		foreach (Image npcImage in npcImages) {
			npcImage.sprite = TextureManager.loadRandomAtlasOfSprite ("AtlasIMG/customer_atlas");
		}

		// This first lookup is overwritten by the switch for every order slot.
		Sprite crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_A");

		int rand = 0;
		// Every slot from 1 to maximumOrderCount_ needs a matching "Crap_Image_N" child; each gets
		// one of four random sprites and starts hidden until UpdateOrderDisplay shows it.
		orderObject = new GameObject[roomData.roomConceptData.maximumOrderCount_];
		for (int i = 1; i <= roomData.roomConceptData.maximumOrderCount_; i++) {
			orderObject [i-1] = transform.Find ("Inside_State/Crap_Image_" + i).gameObject;

			rand = UnityEngine.Random.Range (0, 4);
			switch(rand) {
			case 0:
				crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_A");
				break;
			case 1:
				crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_B");
				break;
			case 2:
				crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_C");
				break;
			case 3:
				crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_D");
				break;
			}
			orderObject [i-1].GetComponent<Image> ().sprite = crapSprite;
			
			orderObject [i-1].SetActive (false);
		}

		// Must run after orderObject is filled, because it reads those objects' positions.
		shuffleCrap ();

		gameMainPanel = GameObject.Find ("GamePanel");

        Button partTimerSettingButton = transform.Find ("frame/Open/Floor_Info/PTList_Btn").GetComponent<Button> ();
        partTimerSettingButton.onClick.AddListener (OnPartTimerSettingClick);

        // The manager lives on its own GameObject, named with the floor padded to five digits
        // (floor 7 gives "Room 00007 State Machine Manager"), and is moved under the GameManager.
        // It is set to Idle before any other call.
        m_stateMachineManager = new GameObject("Room " + floor.ToString("D5") + " State Machine Manager").AddComponent<RoomStateMachineManager>();
        m_stateMachineManager.Init(this);
        m_stateMachineManager.SetState(RoomStateIndex.Idle);
        m_stateMachineManager.transform.SetParent(GenericSingleton<GameManager>.instance.transform);

		UpdatePartTimerSlot ();

		// Buy and upgrade use PointerDown EventTrigger entries rather than onClick, so they fire
		// as soon as the pointer goes down; the EventTrigger is added if the button has none.
		EventTrigger trigger = buttonBuy.gameObject.GetComponent<EventTrigger> ();
		if (trigger == null) {
			trigger = buttonBuy.gameObject.AddComponent<EventTrigger> ();
		}

        EventTrigger.Entry entry = new EventTrigger.Entry ();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener (delegate(BaseEventData eventData) { this.OnClickBuy (); });
		trigger.triggers.Add (entry);

		trigger = buttonUpgrade.gameObject.GetComponent<EventTrigger> ();
		if (trigger == null) {
			trigger = buttonUpgrade.gameObject.AddComponent<EventTrigger> ();
		}

        entry = new EventTrigger.Entry ();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener (delegate(BaseEventData eventData) { this.OnClickUpgrade (); });
		trigger.triggers.Add (entry);

		textFloor.text = floor.ToString() + "F";

		// The order slider range is set after the first UpdateInfoPanel call and before
		// UpdateOrderDisplay, which reads sliderOrder.
		UpdateInfoPanel ();
		UpdateButtonText ();

		sliderOrder.minValue = 0;
		sliderOrder.maxValue = roomData.roomConceptData.maximumOrderCount_;
		UpdateOrderDisplay ();

		Button orderButton = transform.Find ("frame/Open/Order_Btn").GetComponent<Button> ();
		if(orderButton != null) {
			orderButton.onClick.AddListener (() => {
				OnOrderClick();
			});
		}

        // set color by level
        textFloor.color = textFloorColors[roomData.grade - 1];

        // This should be last code
        isInit = true;
	}

    /// <summary>
    /// The animator is only touched while the object is still active in the hierarchy.
    /// </summary>
    private void OnDisable()
    {
        upgradeBlinkImage.color = new Vector4(0, 0, 0, 0);

        if (gameObject.activeInHierarchy)
            ptOrderAnimator.SetBool("isActive", false);
    }

    /// <summary>
    /// Resolves one pending order for a random reward. It only acts in the Normal or Complain
    /// state, and both player taps and the WorkingPartTimer coroutine call it.
    /// </summary>
    public void OnOrderClick() {
        if (IsCurrState(RoomStateIndex.Normal) == false && IsCurrState(RoomStateIndex.Complain) == false)
            return;
       
        if (roomData.currentOrderCount > 0) {
			// Adds up the crit rates of occupied part-timer slots as a percentage; a sum of 100 or
			// more makes every silver reward a crit.
			float criticalRateSum = 0;
            foreach(var partTimerData in roomData.partTimerDatas) {
				if(partTimerData.Value.isEmpty == false)
					criticalRateSum += partTimerData.Value.criticalGainRate;
			}
			// Fixed at one order per call; the clamp can only lower it, and inside this branch the
			// count is at least 1.
			int solvedOrderCount = 1;
			if (roomData.currentOrderCount < solvedOrderCount)
					solvedOrderCount = roomData.currentOrderCount;

			// The three constant-table weights are scaled by 100 and used as a weighted draw, e.g.
			// 0.7, 0.2 and 0.1 become 70, 20 and 10, and a roll of 75 falls in the second band and
			// gives ideas.
			float moneyWeight = (float)GenericSingleton<ConstantValueManager>.instance["업무 처리 은화"] * 100; 
			float ideaWeight = (float)GenericSingleton<ConstantValueManager>.instance["업무 처리 아이디어"] * 100;
			float goldWeight = (float)GenericSingleton<ConstantValueManager>.instance["업무 처리 금화"] * 100;
            for(int i = 0; i < solvedOrderCount; ++i) {

				float proportion = UnityEngine.Random.value * (moneyWeight + ideaWeight + goldWeight);

				string score = string.Empty;
				string kind = string.Empty;

				if (moneyWeight > proportion) {
					BigInteger addMoney = roomData.orderSilverOutput;
					// A crit multiplies this order's silver reward by five.
					if(criticalRateSum > UnityEngine.Random.value * 100)
						addMoney *= 5;

					GenericSingleton<GameManager>.instance.userData.AddTotalSilver(addMoney);

                    score = addMoney.ToString (GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
                    kind = "Silver";
                } else if (moneyWeight + ideaWeight > proportion) {
					GenericSingleton<GameManager>.instance.userData.AddTotalIdea(roomData.roomConceptData.ideaOutputPerOrder_);

					score = roomData.roomConceptData.ideaOutputPerOrder_.ToString (GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
					kind = "Idea";
				} else {
					GenericSingleton<GameManager>.instance.userData.AddTotalGold(roomData.roomConceptData.goldOutputPerOrder_);
					score = roomData.roomConceptData.goldOutputPerOrder_.ToString (GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
					kind = "Gold";
				}

                // The top active order is removed first (last in, first out), matching how
                // UpdateOrderDisplay fills slots from index 0 up.
                var solvedOrder = orderObject[roomData.currentOrderCount - 1].transform;

                if (gameObject.activeInHierarchy)
                {
                    // The reward effect is spawned under "Inside_State" at the solved order,
                    // labelled with the amount, given animator flags for the reward kind, and
                    // destroyed after 1.5 seconds.
                    var coinAnim = GameObject.Instantiate(coinAnimation);
                    coinAnim.transform.SetParent(transform.Find("Inside_State"));

                    coinAnim.transform.position = solvedOrder.position;
                    coinAnim.transform.rotation = solvedOrder.rotation;

                    GameObject.Destroy(coinAnim, 1.5f);

                    var coinFxAnim = coinAnim.transform.Find("CoinFx_Ani").GetComponent<Animator>();

                    coinFxAnim.SetBool("isGold", kind == "Gold");
                    coinFxAnim.SetBool("isFame", kind == "Idea");
                    coinFxAnim.SetBool("isCube", kind == "Silver");

                    coinAnim.transform.Find("CoinFx_Ani/CoinFx_Score").GetComponent<Text>().text = score;
                }

                solvedOrder.gameObject.SetActive(false);
                // Decremented after the object is hidden, since the index above depends on the old
                // count.
                roomData.currentOrderCount--;

                foreach (var partTimerData in roomData.partTimerDatas)
                {
                    if (partTimerData.Value.isEmpty == false)
                    {
						// Each occupied part timer works once per solved order; a level-up reruns
						// Upgrade at the current level so the room picks up the new stats, then
						// shows a popup.
						bool isLevelUp = partTimerData.Value.DoWork();
						if(isLevelUp) {
							roomData.Upgrade(roomData.level);

							displayPartTimerLevelUpPopup(partTimerData.Value);
						}
                    }
                }
            }

            // Refreshes the part-timer settings dialog if it is open so it matches the changed
            // part-timer levels.
            if(GenericSingleton<GameManager>.instance.partTimerSetting != null) {
				GenericSingleton<GameManager>.instance.partTimerSetting.LoadFromCurrentRoomData ();
				GenericSingleton<GameManager>.instance.partTimerSetting.LoadPartTimerInventory();
			}

            // Saving and the solved-order total happen once per call, after all rewards are given.
            GenericSingleton<DataController>.instance.SaveRoomData(roomData);
        
            GenericSingleton<GameManager>.instance.userData.AddTotalSolvedOrder(solvedOrderCount);
        
            GenericSingleton<EffectPlayer>.instance.Play (GenericSingleton<GameSetting>.instance.effectRoomOrderClick);

            UpdateOrderDisplay();
        }
        // This check runs even when there were no orders: a Complain room goes back to Normal as
        // soon as it is below the order cap.
        if (IsCurrState(RoomStateIndex.Complain) && roomData.currentOrderCount < roomData.roomConceptData.maximumOrderCount_)
            SetState(RoomStateIndex.Normal);
	}

	/// <summary>
	/// Uses the Korean name only when the current language is Korean and the English name
	/// otherwise, then formats the localized description with that name and the new level.
	/// </summary>
	private void displayPartTimerLevelUpPopup(PartTimerData partTimer) {

		string name;
		if (GenericSingleton<LocalizationManager>.instance.currentLanguage == SystemLanguage.Korean)
			name = partTimer.concept.koreanName_;
		else
			name = partTimer.concept.englishName_;

		string title = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue ("Popup_CrewLevel_Title");
		Sprite image = TextureManager.loadAtlasOfSprite ("AtlasIMG/parttimer_atlas|" + partTimer.concept.icon_);
		string content = string.Format (GenericSingleton<LocalizationManager>.instance.GetLocalizedValue ("Popup_CrewLevel_Description"), name, partTimer.level);

		GenericSingleton<GameManager>.instance.ShowCommonPopup (title, content, image);
	}

	/// <summary>
	/// Shows the first currentOrderCount order objects. It only activates them; OnOrderClick and
	/// OnClickBuy hide them. The top order starts at 0.8 scale and scaleAnimation grows it.
	/// </summary>
	public void UpdateOrderDisplay() {
		sliderOrder.value = roomData.currentOrderCount;
		crapCount = roomData.currentOrderCount;

		for (int i = 0; i < crapCount; i++) {
			orderObject [i].SetActive (true);
		}

        if (gameObject.activeInHierarchy)
        {
            if (crapCount > 0)
                orderObject[crapCount - 1].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

            // Gives the next free slot (index crapCount) a new random sprite so the next order to
            // appear looks different.
            randomCrapImageSet();
            StartCoroutine(scaleAnimation());
        }

        // Integer percent of the cap picks the mood icon: with a cap of 10, 3 orders (30) is
        // happy, 4 (40) is neutral and 7 (70) is angry. A cap of 0 would divide by zero.
        int percent = roomData.currentOrderCount * 100 / roomData.roomConceptData.maximumOrderCount_;
		if (percent <= 33) {
			imageSatisfaction.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Emotion_Happy");
		} else if (percent <= 66) {
			imageSatisfaction.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Emotion_Regularity");
		} else {
			imageSatisfaction.sprite = new AtlasLoader("AtlasIMG/UpDownRoom_Atlas").getAtlas("Emotion_Angry");
		}

		UpdateInfoPanel ();
	}

	/// <summary>
	/// Returns early before Init has bound roomData. Each slot image past the part-timer entries
	/// shows the empty-slot sprite.
	/// </summary>
	public void UpdatePartTimerSlot() {

        if (roomData == null)
        {
            return;
        }

		for (int i = 0; i < partTimerImage.Count; i++) {
			partTimerImage [i].gameObject.SetActive (true);

			if (i < roomData.partTimerDatas.Count) {
				var partTimerData = roomData.partTimerDatas[i];
				if (partTimerData.isEmpty == false) {
					partTimerImage [i].sprite = TextureManager.loadAtlasOfSprite ("AtlasIMG/parttimer_atlas|" + partTimerData.concept.icon_);

					// All slots write the same in-room "PT_InGameSlot" image, so the last slot in
					// range decides whether it shows an icon or turns transparent.
					transform.Find ("Inside_State/PartTimer_Sit_Back/PT_InGameSlot").GetComponent<Image> ().sprite = TextureManager.loadAtlasOfSprite ("AtlasIMG/parttimer_atlas|" + partTimerData.concept.icon_);
					transform.Find ("Inside_State/PartTimer_Sit_Back/PT_InGameSlot").GetComponent<Image> ().color = new Vector4 (1, 1, 1, 1);
				} else {
					partTimerImage [i].sprite = TextureManager.loadAtlasOfSprite ("AtlasIMG/UpDownRoom_Atlas|Parttimer_Slot");
					transform.Find ("Inside_State/PartTimer_Sit_Back/PT_InGameSlot").GetComponent<Image> ().sprite = null;
					transform.Find ("Inside_State/PartTimer_Sit_Back/PT_InGameSlot").GetComponent<Image> ().color = new Vector4 (0, 0, 0, 0);
				}
			} else {
				partTimerImage [i].sprite = TextureManager.loadAtlasOfSprite ("AtlasIMG/UpDownRoom_Atlas|Parttimer_Slot");
			}
		}
	}

	/// <summary>
	/// Before the room is bought (level 0) the buy button's texts are filled; after that, the
	/// upgrade button's.
	/// </summary>
	public void UpdateButtonText() {
        RoomUpgradeButton button;
        Text textCoin;
        Text textPower;

        if (roomData.level == 0)
        {
            button = buttonBuy.GetComponent<RoomUpgradeButton>();
            textCoin = textBuyCoin;
            textPower = textBuyPower;
        }
        else
        {
            button = buttonUpgrade.GetComponent<RoomUpgradeButton>();
            textCoin = textUpgradeCoin;
            textPower = textUpgradePower;
        }

		if (button == null || textCoin == null || textPower == null)
			return;
        else
        {
            // The button gets all three cost tiers, while the texts below show only the tier for
            // the current bulk setting; any other bulk value leaves the texts unchanged.
            button.SetFloor(roomData.floor);
            button.SetNeedSilver(roomData.upgradeSilverCost, roomData.upgradeSilverCostx10, roomData.upgradeSilverCostx50);
            button.SetNeedPower(roomData.upgradePowerCost, roomData.upgradePowerCostx10, roomData.upgradePowerCostx50);
        }

		if(GenericSingleton<GameSetting>.instance.bulkPurchase == 1)
        {
            textCoin.text = roomData.upgradeSilverCost.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
            textPower.text = "-" + roomData.upgradePowerCost.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
        }
		else if(GenericSingleton<GameSetting>.instance.bulkPurchase == 10)
        {
            textCoin.text = roomData.upgradeSilverCostx10.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
            textPower.text = "-" + roomData.upgradePowerCostx10.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
        }
		else if(GenericSingleton<GameSetting>.instance.bulkPurchase == 50)
        {
            textCoin.text = roomData.upgradeSilverCostx50.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
            textPower.text = "-" + roomData.upgradePowerCostx50.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
        }
    }

    /// <summary>
    /// Runs the part-timers' automatic order processing. It polls once a second until Init is done,
    /// then every 0.1 s compares each slot's last work time with its processing period.
    /// </summary>
    public IEnumerator WorkingPartTimer ()	{
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            if (isInit) break;
        }

        DateTime initTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
        // One timer per part-timer slot, all starting at the moment the loop begins.
        DateTime[] partTimerWorktime = new DateTime[roomData.partTimerSlotCount];
        for (int i = 0; i < partTimerWorktime.Length; i++)
            partTimerWorktime[i] = new DateTime(initTime.Ticks);

        var pts = roomData.partTimerDatas;

        while (true) {
			yield return new WaitForSeconds (0.1f);

			DateTime currentTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;

            for (int i = 0; i < partTimerWorktime.Length; i++)
            {
                if (i >= pts.Count)
                {
                    continue;
                }
                PartTimerData partTimerData = pts[i];
                if (partTimerData.isEmpty)
                {
                    ptOrderSlider.value = 0;
                }
                else
                {
                    // Shows the fraction of the period still left, e.g. a 5 s period after 2 s
                    // shows 0.6.
                    ptOrderSlider.value = (float)(1 - ((currentTime - partTimerWorktime[i]).TotalSeconds) / partTimerData.orderProcessingFrequency);
                }
            }

            // Outside Normal and Complain the timers are not reset, so time keeps building and a
            // due slot works on the first tick after the state returns.
            if (IsCurrState(RoomStateIndex.Normal) == false && IsCurrState(RoomStateIndex.Complain) == false)
                continue;

            for (int i = 0; i < partTimerWorktime.Length; i++)
            {
                if (i >= pts.Count)
                {
                    // Slots with no entry or with no part timer are kept at the current time so
                    // they do not build up time while empty.
                    partTimerWorktime[i] = currentTime;
                    continue;
                }
                PartTimerData partTimerData = pts[i];
                if (partTimerData.isEmpty)
                {
                    partTimerWorktime[i] = currentTime;
                    continue;
                }

                if ((currentTime - partTimerWorktime[i]).TotalSeconds >= partTimerData.orderProcessingFrequency) {
					// The timer only resets when there was an order to process; otherwise the slot
					// stays due and works as soon as an order appears.
					if (roomData.currentOrderCount > 0) {
						OnOrderClick ();

                        if (gameObject.activeInHierarchy)
                            ptOrderAnimator.SetBool("isActive", true);

						partTimerWorktime [i] = currentTime;
					}
				}
			}
        }
    }

    /// <summary>
    /// Called from outside each frame: it retries Init until it succeeds, then ticks the state
    /// machine.
    /// </summary>
    public void UpdateFrame()
    {
        if (isInit == false)
        {
            Init();
        }
        else if (null != m_stateMachineManager)
        {
            m_stateMachineManager.UpdateFrame();
        }
        else
        {
            Debug.LogError("m_stateMachineManager == null");
        }
    }

	/// <summary>
	/// These wrappers let other code query or change state before the state machine exists, without
	/// null checks.
	/// </summary>
	public void SetState(RoomStateIndex state)
    {
        if (null == m_stateMachineManager) return;

        m_stateMachineManager.SetState(state);
    }

	public bool IsCurrState(RoomStateIndex state)
    {
        if (null == m_stateMachineManager) return false;

        return m_stateMachineManager.IsCurrState(state);
    }

    public bool IsPrevState(RoomStateIndex state)
    {
        if (null == m_stateMachineManager) return false;

		return m_stateMachineManager.IsPrevState(state);
    }

	public void OccurEventActionMessage(EventMessage msg, params System.Object[] paramList)
    {
        if (null != m_stateMachineManager)
        {
            m_stateMachineManager.OccurEventActionMessage(msg, paramList);
        }
    }

	public RoomData GetRoomData()
    {
        return roomData;
    }

	/// <summary>
	/// Picks one of four sprites and applies it to the slot just above the current top order. The
	/// bound of 10 stops indexing past a full ten-slot stack.
	/// </summary>
	private void randomCrapImageSet() {
		Sprite crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_A");
		int rand = UnityEngine.Random.Range (0, 4);
		switch(rand) {
		case 0:
			crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_A");
			break;
		case 1:
			crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_B");
			break;
		case 2:
			crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_C");
			break;
		case 3:
			crapSprite = new AtlasLoader("AtlasIMG/UpPloor_Crap_Atlas").getAtlas("UpPloor_Crap_D");
			break;
		}
		if (crapCount < 10)
			orderObject [crapCount].GetComponent<Image> ().sprite = crapSprite;
	}

	/// <summary>
	/// Gives each order object a different position from the original set, picking random indices
	/// and retrying until an unused one comes up, so the stack order is shuffled while the
	/// positions stay the same.
	/// </summary>
	private void shuffleCrap() {
		int maximumOrderCount = roomData.roomConceptData.maximumOrderCount_;

		Vector3[] orderObjectDefaultPosition = new Vector3[maximumOrderCount];
		bool[] orderObjectDefaultPositionTurn = new bool[maximumOrderCount];
		int randomIndex = -1;

		for (int i = 0; i < maximumOrderCount; i++) {
			orderObjectDefaultPosition[i] = orderObject[i].transform.position;
		}

		for (int i = 0; i < maximumOrderCount; ) {
			randomIndex = UnityEngine.Random.Range(0, maximumOrderCount);

			if(orderObjectDefaultPositionTurn[randomIndex] == false) {
				orderObject[i].transform.position = orderObjectDefaultPosition[randomIndex];
				orderObjectDefaultPositionTurn[randomIndex] = true;
				i++;
			}
		}
	}

	/// <summary>
	/// Grows the current top order by 0.05 every 0.2 s from 0.8 until it reaches 1.0; it reads
	/// crapCount at each step, so it follows whatever order is on top at that moment.
	/// </summary>
	IEnumerator scaleAnimation() {

		float scaleNum = 0.8f;
		while(scaleNum < 1.0f) {
			yield return new WaitForSeconds (0.2f);
			if(crapCount > 0)
				orderObject [crapCount-1].gameObject.transform.localScale = new Vector3 (scaleNum, scaleNum, scaleNum);
			scaleNum += 0.05f;
		}
	}
}
