/*
 * Runs the business report screen, which has a status summary, popularity levels that pay gold
 * once total knowhow reaches their need, and a reopen action that turns the current rooms into
 * knowhow and idea before calling InitData(false) on the user data. Start loads the popularity
 * table into rewardConcept and sets isStarted; after that, updateAllPanels refreshes all three
 * panels. Each level's reward state lives in userData. updatePopularityPanel writes 1 for reached
 * and 2 for not reached, GetRewardGold turns 1 into 0 when it pays, and both panels treat 0 as
 * settled. Reopening runs ExpansionBusiness, then a delayed coroutine saves, posts leaderboard
 * scores and returns to the home menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MassiveNumber;

public class Business : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] Text       silverIncomePerSeconds;
    [SerializeField] Text       totalPowerProduction;
    [SerializeField] Text       totalPowerConsume;
    [SerializeField] Text       maximumBoughtRoomFloor;
    [SerializeField] Text       totalGainedStarCount;
    [SerializeField] Text       totalGainedSilverGradeCount;
    [SerializeField] Text       totalGainedGoldGradeCount;
    [SerializeField] Text       totalGainedPlatinumGradeCount;

    /// <summary>
    /// One popularity row. The screen has one for the current level and one for the next.
    /// </summary>
    [System.Serializable]
    public class PopularityItem
    {
        public Text order;
        public Text step;
        public GameObject expansionEnable;
        public Text name;
        public Text needKnowhow;
        public Button rewardButton;
        public Image rewardButtonImage;
        public Image rewardButtonCoinImage;
        public Text rewardValue;

        /// <summary>
        /// A null concept means there is no further level and shows the MAX layout. sumRewardGold
        /// is shown only in state 1. State 2 shows that level's own gold, and state 0 hides the
        /// button.
        /// </summary>
        public void setItem(PopularityConceptData concept, int sumRewardGold)
        {
            if(concept != null) {
                step.text = "LV" + concept.number_;
                // The expansion marker appears on every fifth level, for example LV5 and LV10.
                expansionEnable.SetActive(concept.number_ % 5 == 0);
                name.text = concept.name_;
                needKnowhow.text = concept.knowhow_.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);

                int rewardState = GenericSingleton<GameManager>.instance.userData.GetPopularityReward(concept.number_);
                switch(rewardState) {
                    case 0:
                        rewardButton.gameObject.SetActive(false);
                        rewardButtonImage.sprite = null;
                        rewardButtonCoinImage.sprite = null;
                        rewardValue.text = string.Empty;
                        break;

                    case 1:
                        rewardButton.gameObject.SetActive(true);
                        rewardButtonImage.sprite = TextureManager.loadAtlasOfSprite("BusinessUI/RewardsButt");
                        rewardButtonCoinImage.sprite = TextureManager.loadAtlasOfSprite("AtlasIMG/UpDownRoom_Atlas|GoldCoin");
                        rewardValue.text = sumRewardGold.ToString();
                        break;

                    case 2:
                        rewardButton.gameObject.SetActive(true);
                        rewardButtonImage.sprite = TextureManager.loadAtlasOfSprite("BusinessUI/NextRewardsButt");
                        rewardButtonCoinImage.sprite = TextureManager.loadAtlasOfSprite("AtlasIMG/UpDownRoom_Atlas|GoldCoin_Off");
                        rewardValue.text = concept.gold_.ToString();
                        break;
                }
            } else { 
                step.text = "MAX";
                expansionEnable.SetActive(false);
                name.text = string.Empty;
                needKnowhow.text = string.Empty;
                rewardButton.gameObject.SetActive(false);
                rewardButtonImage.sprite = null;
                rewardButtonCoinImage.sprite = null;
                rewardValue.text = string.Empty;
            }
        }
    }

    [Header("Popularity")]
    [SerializeField] PopularityItem   currentItem;
    [SerializeField] PopularityItem   nextItem;


    [Header("Reopen")]
    [SerializeField] Text       accumulateKnowhow;
    [SerializeField] Text       reopenKnowhow;
    [SerializeField] Text       reopenIdea;
    [SerializeField] Text       silverIncomeBonusRate;
    [SerializeField] Button     reopenButton;
    [SerializeField] Text       reopenConditionDescription;
    [SerializeField] Animator   reopenStamp;
    [SerializeField] GameObject lockPanel;
    [SerializeField] GameObject reopenBonusPanel;

	/// <summary>
	/// Popularity table keyed by level number. It stays empty until Start has parsed the CSV.
	/// </summary>
	Dictionary<int, PopularityConceptData>          rewardConcept       = new Dictionary<int, PopularityConceptData>();
    
    /// <summary>
    /// Guards updateAllPanels, because the popularity panel indexes rewardConcept from key 1 upward
    /// and would throw on the empty dictionary.
    /// </summary>
    bool isStarted = false;

    void Start()
    {
        // The CSV is read with code page 949. Empty No or gold cells become 0, while the knowhow
        // and silver bonus cells are parsed as they are. A repeated level number makes
        // Dictionary.Add throw.
        fgCSVReader.LoadFromResourceFile("Data/PopularityConcept", Encoding.GetEncoding(949), (item) => {
            PopularityConceptData newConcept = new PopularityConceptData {
                number_ = int.Parse(string.IsNullOrEmpty(item["No"]) ? "0" : item["No"]),
                name_   = item["등급명"],
                knowhow_ = BigInteger.Parse(item["필요 누적 명성"]),
                silverBonusPerSecond_ = BigInteger.Parse(item["초당 은화 보너스"]),
                gold_   = int.Parse(string.IsNullOrEmpty(item["골드 보상"]) ? "0" : item["골드 보상"])
            };
            rewardConcept.Add(newConcept.number_, newConcept);       
        });

        isStarted = true;
        updateAllPanels();
    }

    public void onCloseClick()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
        GenericSingleton<BGMPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.bgmOffice);
        transform.parent.gameObject.SetActive(false);
    }

    public void onRewardClick()
    {
        // Pays first so that the refresh shows the new states and gold.
        GetRewardGold();
        updateAllPanels();
    }

    public void onReopenClick()
    {
        string popupTitle       = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Report_Title");
        string popupDescription = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Report_Reopen_Description");
        Sprite thumbnail        = TextureManager.loadAtlasOfSprite("AtlasIMG/Marketing_Atlas|Stamp");

        // The confirm callback shows lockPanel, which stays up until the reopen coroutine hides it
        // after its delay.
        GenericSingleton<GameManager>.instance.ShowCommonPopup(popupTitle, popupDescription, thumbnail, false, false, () => {
            lockPanel.SetActive(true);
            ExpansionBusiness();

        }, null);
    }

    public void updateAllPanels()
    {
        if(!isStarted) return;
        // The BGM is only started when a different clip is set, so repeated refreshes do not
        // restart the expansion track.
        if(GenericSingleton<BGMPlayer>.instance.Clip != GenericSingleton<GameSetting>.instance.bgmExpansion) {
            GenericSingleton<BGMPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.bgmExpansion);
        }

        updateStatusPanel();
        updatePopularityPanel();
        updateReopenPanel();
    }

    void updateStatusPanel()
    {
        silverIncomePerSeconds.text   = GenericSingleton<GameManager>.instance.userData.GetTotalSilverIncomePerSeconds().ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
        totalPowerProduction.text     = "+ " + GenericSingleton<GameManager>.instance.userData.totalGenerationPower.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
        totalPowerConsume.text        = "- " + GenericSingleton<GameManager>.instance.userData.totalConsumptionPower.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);

        // Floor 0 means no room is bought, so room data is only looked up for a real floor.
        int floor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought();
        if(floor > 0) {
            maximumBoughtRoomFloor.text   = "Floor " + floor + " (Lv." + GenericSingleton<GameManager>.instance.userData.GetRoomData(floor).level + ")";
        } else {
            maximumBoughtRoomFloor.text   = "Floor " + floor + " (Lv.0)";
        }
        totalGainedStarCount.text         = GenericSingleton<GameManager>.instance.userData.GetTotalAccumulateStarsBought().ToString();
        // Grades 2, 3 and 4 are counted for the silver, gold and platinum labels.
        totalGainedSilverGradeCount.text  = GenericSingleton<GameManager>.instance.userData.GetTotalGradesBought(2).ToString();
        totalGainedGoldGradeCount.text    = GenericSingleton<GameManager>.instance.userData.GetTotalGradesBought(3).ToString();
        totalGainedPlatinumGradeCount.text= GenericSingleton<GameManager>.instance.userData.GetTotalGradesBought(4).ToString();
    }

    /// <summary>
    /// Re-evaluates every level not yet settled against total knowhow and sums the gold of those
    /// now reached. maxLevel starts at 1 and ends on the last key enumerated that is settled or
    /// reached. That key must exist in the table.
    /// </summary>
    void updatePopularityPanel()
    {
        int maxLevel = 1;
        int sumRewardGold = 0;
        foreach(var levelItem in rewardConcept) {
            if(GenericSingleton<GameManager>.instance.userData.GetPopularityReward(levelItem.Key) == 0) {
                maxLevel = levelItem.Key;
                continue;
            }

            // For example, take knowhow 500, level 1 settled, level 2 needing 300 and level 3
            // needing 800. Level 2 is set to 1 and its gold is summed, level 3 is set to 2, and
            // the rows show levels 2 and 3.
            BigInteger needKnowhow = levelItem.Value.knowhow_;
            if(GenericSingleton<GameManager>.instance.userData.totalKnowhow >= needKnowhow) {
                GenericSingleton<GameManager>.instance.userData.SetPopularityReward(1, levelItem.Key);
                maxLevel = levelItem.Key;
                sumRewardGold += levelItem.Value.gold_;
                continue;

            } else {
                GenericSingleton<GameManager>.instance.userData.SetPopularityReward(2, levelItem.Key);
            }
        }
        currentItem.setItem(rewardConcept[maxLevel], sumRewardGold);
        // With no entry after maxLevel, the next row shows MAX.
        if(rewardConcept.ContainsKey(maxLevel + 1))
            nextItem.setItem(rewardConcept[maxLevel + 1], 0);
        else
            nextItem.setItem(null, 0);
    }

    void updateReopenPanel()
    {
        BigInteger expansionKnowhow;
        BigInteger expansionIdea;
        GetExpansionKnowhow(out expansionKnowhow, out expansionIdea);

        accumulateKnowhow.text      = GenericSingleton<GameManager>.instance.userData.totalKnowhow.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount); 
        reopenKnowhow.text          = "+ " + expansionKnowhow.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);

        string expansionIdeaDesc = string.Format(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Report_Reopen_Idea"), expansionIdea.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount));
        // Below 900 total knowhow, reopening adds extra idea: rate = (900 - knowhow) / 10 and
        // bonus = idea * rate / 10. For example, knowhow 400 and idea 30 give a rate of 50 and a
        // bonus of 150, and the rate is shown as 50.0.
        if(GenericSingleton<GameManager>.instance.userData.totalKnowhow < BigInteger.Parse("900")) {
            float addReopenIdeaBonusRate = (float)((BigDecimal)(BigInteger.Parse("900") - GenericSingleton<GameManager>.instance.userData.totalKnowhow) / 10);
            expansionIdeaDesc += "+";
            expansionIdeaDesc += string.Format(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Report_Reopen_Idea_Buff"), ((BigInteger)((BigDecimal)expansionIdea * addReopenIdeaBonusRate / 10)).ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount), addReopenIdeaBonusRate.ToString("##.0"));
        }
        reopenIdea.text             = expansionIdeaDesc;
        // The knowhow bonus rate shown is the constant 0.1, formatted into the localized text.
        silverIncomeBonusRate.text  = string.Format(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Report_Knowhow_Description"), 0.1f);

        // maxLevel is the highest settled level, or 0 if no level is settled.
        IEnumerable<int> levelIndexes = from item in rewardConcept where GenericSingleton<GameManager>.instance.userData.GetPopularityReward(item.Key) == 0 select item.Key;
        int maxLevel = 0;
        if(levelIndexes.Count() > 0)
            maxLevel = levelIndexes.Max();

        // Reopen is allowed when no level is settled but some room is bought, or when the highest
        // settled level is no higher than the highest bought floor. For example, settled level 5
        // with floor 4 bought stays locked, and the text asks for 5. Both allowed branches need a
        // bought floor above 0, which ExpansionBusiness relies on.
        if((maxLevel == 0 && GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought() > 0) || (maxLevel > 0 && maxLevel <= GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought())) {
            reopenButton.interactable = true;
            reopenConditionDescription.text   = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Report_Reopen_Enable");
        
        } else {
            reopenButton.interactable = false;
            reopenConditionDescription.text   = string.Format(GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Report_Unlock_Condition"), maxLevel != 0 ? maxLevel : 1);
        }
    }

    /// <summary>
    /// Sums knowhow over rooms with a level above 0. Each room gives (level / 10) * floor * grade
    /// using integer division, so rooms below level 10 add nothing. That value is scaled by 100
    /// percent plus the order experience rate of each non-empty part-timer. For example, level 25,
    /// floor 3 and grade 2 give 2*3*2 = 12; part-timers at 20 and 30 make 150 percent, so 18. idea
    /// is a tenth of the total knowhow.
    /// </summary>
    void GetExpansionKnowhow(out BigInteger knowhow, out BigInteger idea)
    {
        knowhow = BigInteger.Zero;
        idea    = BigInteger.Zero;

        BigDecimal sumKnowhow = 0.0f;
        foreach(Room room in GenericSingleton<GameManager>.instance.rooms) {
            if(room.GetRoomData().level == 0) continue;

            Int32 baseKnowhow = room.GetRoomData().level / 10 * room.floor * room.GetRoomData().grade;
            float expSkillRate = 100.0f;
            foreach(var partTimer in room.GetRoomData().partTimerDatas) {
                if(partTimer.Value.isEmpty) continue;
                expSkillRate += partTimer.Value.orderExperienceRate;
            }
            sumKnowhow += (BigDecimal)((baseKnowhow) * (expSkillRate * 0.01f));
        }
        knowhow = (BigInteger)sumKnowhow;
        idea = knowhow / 10; 
    }

    /// <summary>
    /// Pays every level in state 1 and marks it 0 so it cannot be paid twice. It then stores a
    /// silver bonus per second taken from the claimed entries.
    /// </summary>
    void GetRewardGold()
    {
        int sumGold = 0;
        BigInteger sumBonus = BigInteger.Zero;
        foreach(var levelItem in rewardConcept) {
            if(GenericSingleton<GameManager>.instance.userData.GetPopularityReward(levelItem.Key) == 1) {
                GenericSingleton<GameManager>.instance.userData.SetPopularityReward(0, levelItem.Key);
                sumGold += levelItem.Value.gold_;
                sumBonus = levelItem.Value.silverBonusPerSecond_;
            }
        }

        GenericSingleton<GameManager>.instance.userData.AddTotalGold(sumGold);
        GenericSingleton<GameManager>.instance.userData.SetPopularityRewardSilverBonusPerSecond(sumBonus);
    
        // Each room re-runs Upgrade at its own current level, then refreshes its info panel and
        // button text.
        foreach(var room in GenericSingleton<GameManager>.instance.rooms) {
            room.GetRoomData().Upgrade(room.GetRoomData().level);
            room.UpdateInfoPanel();
            room.UpdateButtonText();
        }
    }

    /// <summary>
    /// Knowhow and idea are computed from the rooms before InitData(false) runs. The highest floor,
    /// its room level and the knowhow total are captured beforehand for the leaderboard posts in
    /// the coroutine.
    /// </summary>
    void ExpansionBusiness()
    {
        BigInteger expansionKnowhow;
        BigInteger expansionIdea;
        GetExpansionKnowhow(out expansionKnowhow, out expansionIdea);

        if(GenericSingleton<GameManager>.instance.userData.totalKnowhow < BigInteger.Parse("900")) {
            // This is the same bonus the panel shows, computed with BigDecimal. For example,
            // knowhow 400 and idea 30 pay 30 + 150 = 180 idea.
            BigDecimal addReopenIdeaBonusRate = (BigDecimal)(BigInteger.Parse("900") - GenericSingleton<GameManager>.instance.userData.totalKnowhow) / 10;
            BigInteger addedExpansionIdea = (BigInteger)((BigDecimal)expansionIdea * addReopenIdeaBonusRate / 10);
            GenericSingleton<GameManager>.instance.userData.AddTotalIdea(expansionIdea + addedExpansionIdea);
        } else {
            GenericSingleton<GameManager>.instance.userData.AddTotalIdea(expansionIdea);
        }
        // Knowhow is added only after the bonus check, so the bonus depends on the knowhow held
        // before this reopen.
        GenericSingleton<GameManager>.instance.userData.AddTotalKnowhow(expansionKnowhow);

        int maximumFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought();
        // When the reopen comes from the panel, the button's rule keeps this floor above 0.
        int totalRoomLevel = GenericSingleton<GameManager>.instance.userData.GetRoomData(maximumFloor).level;
        BigInteger totalSilverIncomePerSeconds = BigInteger.Zero;
        foreach(var room in GenericSingleton<GameManager>.instance.rooms) {
            if(room.GetRoomData() == null || room.GetRoomData().level == 0) continue;
            totalSilverIncomePerSeconds += room.GetRoomData().silverIncomePerSeconds;
        }

        BigInteger accumulateKnowhow = GenericSingleton<GameManager>.instance.userData.totalKnowhow;
        // accumulateKnowhow already includes this reopen's knowhow and is read before
        // InitData(false) runs.
        GenericSingleton<GameManager>.instance.userData.InitData(false);
        GenericSingleton<GameManager>.instance.userData.AddTotalExpansionCount(1);
        GenericSingleton<GameManager>.instance.userData.isExpansion = true;
        CloudPlayerPrefs.SetString("play", "isExpansion", GenericSingleton<GameManager>.instance.userData.isExpansion.ToString());

        GenericSingleton<GameSetting>.instance.bulkPurchase = 50;
        transform.root.GetComponent<MainMenu>().OnBulkPurchaseClick(false);

        GenericSingleton<GameManager>.instance.HideCommonPopup();

        reopenStamp.transform.parent.gameObject.SetActive(true);
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectExpansionClick, false);
        // The callback runs after the coroutine's three-second wait and the return home. It sets
        // the super bonus rate from the constant table along with its start time, re-runs Upgrade
        // on every room, hides all trash objects and opens the reopen bonus panel.
        StartCoroutine(ReturnToMainMenuWithCallback(maximumFloor, totalRoomLevel, totalSilverIncomePerSeconds, accumulateKnowhow, delegate {
            GenericSingleton<GameManager>.instance.userData.SetSuperBonusRate((float)GenericSingleton<ConstantValueManager>.instance["오픈빨 배율"]);
            GenericSingleton<GameManager>.instance.userData.superBonusTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;

			foreach(var room in GenericSingleton<GameManager>.instance.rooms) {
				room.GetRoomData().Upgrade(room.GetRoomData().level);
				room.UpdateInfoPanel();
				room.UpdateButtonText();
			}

            resetTrash();
            reopenBonusPanel.GetComponent<Animator>().SetBool("isOpened", true);
        }));
    }

    /// <summary>
    /// FindGameObjectsWithTag only returns active objects, so trash that is already hidden is left
    /// as it is.
    /// </summary>
    void resetTrash()
    {
        GameObject[] trashes = GameObject.FindGameObjectsWithTag("trash");
        foreach(var trash in trashes) trash.SetActive(false);
    }

    System.Collections.IEnumerator ReturnToMainMenu(int floor, int level, BigInteger silverIncomePerSeconds, BigInteger knowhow)
    {
		yield return new WaitForSeconds(3.0f);
		bool optionDialogEnabled = bool.Parse(CloudPlayerPrefs.GetString("play", DialogManager.optionDialogEnabledKey, "false"));
		if(optionDialogEnabled) {
			GenericSingleton<DialogManager>.instance.resetDialogs();
			CloudPlayerPrefs.SetString("play", DialogManager.dialogEnabledKey, true.ToString());
            CloudPlayerPrefs.SetString("play", DialogManager.optionDialogEnabledKey, false.ToString());
		}
		
        GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave, null, delegate(bool success) {
            if(Application.isEditor) {
            } else if(Application.platform == RuntimePlatform.Android) {
                GenericSingleton<PlayGameServicesHelper>.instance.postScoreToLeaderboard(1, floor * 10000 + level);
                GenericSingleton<PlayGameServicesHelper>.instance.postScoreToLeaderboard(2, BigInteger.ToInt64(knowhow));
           
            } else if(Application.platform == RuntimePlatform.IPhonePlayer) {
                
            }
        });

        lockPanel.SetActive(false);
        transform.root.GetComponent<MainMenu>().SelectMenu(MainMenu.EMainMenu.Home);
        reopenStamp.transform.parent.gameObject.SetActive(false);
        onCloseClick();
	}

    /// <summary>
    /// Signature of the work run at the end of ReturnToMainMenuWithCallback.
    /// </summary>
    delegate void SimpleCallBack();
    /// <summary>
    /// Waits three seconds of scaled time, resets dialogs when the stored option flag is true, then
    /// saves. On Android, the save callback posts floor * 10000 + level to board 1 (floor 12 at
    /// level 345 gives 120345) and posts knowhow to board 2.
    /// </summary>
    System.Collections.IEnumerator ReturnToMainMenuWithCallback(int floor, int level, BigInteger silverIncomePerSeconds, BigInteger knowhow, SimpleCallBack callback)
    {
		yield return new WaitForSeconds(3.0f);
		bool optionDialogEnabled = bool.Parse(CloudPlayerPrefs.GetString("play", DialogManager.optionDialogEnabledKey, "false"));
		if(optionDialogEnabled) {
			GenericSingleton<DialogManager>.instance.resetDialogs();
			CloudPlayerPrefs.SetString("play", DialogManager.dialogEnabledKey, true.ToString());
            CloudPlayerPrefs.SetString("play", DialogManager.optionDialogEnabledKey, false.ToString());
		}
		
        GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave, null, delegate(bool success) {
            if(Application.isEditor) {
            } else if(Application.platform == RuntimePlatform.Android) {
                GenericSingleton<PlayGameServicesHelper>.instance.postScoreToLeaderboard(1, floor * 10000 + level);
                GenericSingleton<PlayGameServicesHelper>.instance.postScoreToLeaderboard(2, BigInteger.ToInt64(knowhow));
           
            } else if(Application.platform == RuntimePlatform.IPhonePlayer) {
                
            }
        });

        lockPanel.SetActive(false);
        transform.root.GetComponent<MainMenu>().SelectMenu(MainMenu.EMainMenu.Home);
        reopenStamp.transform.parent.gameObject.SetActive(false);
        // onCloseClick deactivates the parent, which stops this coroutine in Unity. No yield
        // follows, though, so callback still runs in this same step.
        onCloseClick();
        callback();
	}
}
