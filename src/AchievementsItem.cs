/*
 * Drives one row of the achievements list. setData picks the category and fills the title,
 * description and reward text. From then on, Update polls that category's player counter every
 * frame, fills the percentage gauge, and turns the reward button on only once the next level's
 * goal is met. A click pays the gold, advances the stored level, saves, and refills the row
 * through setData. AchievementsConceptData holds one table entry per category and level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MassiveNumber;

public class AchievementsItem : MonoBehaviour
{
    [SerializeField] Text       title;
    [SerializeField] Text       description;
    
    [SerializeField] Slider     gaugeSlider;
    [SerializeField] Text       gauge;
    [SerializeField] Button     rewardButton;
    [SerializeField] Color      rewardButtonOnColor;
    [SerializeField] Color      rewardButtonOffColor;
    [SerializeField] Text       reward;

    /// <summary>
    /// Zero means no category is assigned yet, and Update does nothing until setData sets one.
    /// Categories 1 to 9 map to counters in getCurrentValue.
    /// </summary>
    int category = 0;

    void Start()
    {
        rewardButton.onClick.AddListener(onRewardClicked);
    }

    void Update()
    {
        if(category == 0) return;

        // The level to claim next is one past the stored level. If the category's table has no
        // entry for it, every level has been claimed.
        int level = GenericSingleton<GameManager>.instance.userData.achievements.GetLevel(category) + 1;
        if(!GenericSingleton<GameManager>.instance.userData.achievements.units[category].ContainsKey(level)) {
            // Checking enabled first means the colour and text change once, when the state flips,
            // rather than every frame.
            if(rewardButton.enabled) {
                gauge.text = string.Empty;
                rewardButton.GetComponent<Image>().color = rewardButtonOffColor;
                rewardButton.enabled = false;
            }
        } else {
            BigInteger currentValue = getCurrentValue();
            BigInteger goalValue = GenericSingleton<GameManager>.instance.userData.achievements.units[category][level].need_;

            // Progress is kept as percent times 1000 so the slider keeps three decimals. For
            // example, current 37 and goal 120 give 37*100000/120 = 30833, shown as 30% with the
            // slider at 30.833. A met goal stays at 100000, which keeps the value at 100.
            int paddedInt = 100 * 1000;
            if(currentValue < goalValue) {
                paddedInt = BigInteger.ToInt32((currentValue * 100 * 1000) / goalValue);
            }
            gauge.text = (paddedInt / 1000).ToString() + "%";
            gaugeSlider.value = paddedInt / 1000.0f;

            if(currentValue >= goalValue) {
                if(!rewardButton.enabled) {
                    rewardButton.GetComponent<Image>().color = rewardButtonOnColor;
                    rewardButton.enabled = true;
                }
            } else {
                if(rewardButton.enabled) {
                    rewardButton.GetComponent<Image>().color = rewardButtonOffColor;
                    rewardButton.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// level is the level already claimed. The row shows the entry for level+1 when one exists;
    /// otherwise it shows the last entry with MAX as the reward. The dictionary indexer throws if
    /// neither key exists.
    /// </summary>
    public void setData(int category, int level)
    {
        this.category = category;
        Dictionary<int, AchievementsConceptData> units = GenericSingleton<GameManager>.instance.userData.achievements.units[category];
        AchievementsConceptData info = units.ContainsKey(level + 1) ? units[level + 1] : units[level];

        title.text = info.title_;
        description.text = info.description_;

        if(units.ContainsKey(level + 1)) {
            reward.text = info.reward_.ToString();
        } else {
            reward.text = "MAX";
        }
    }

    /// <summary>
    /// This is only reachable while Update has the button enabled, which means the next level
    /// exists and its goal is met. Nothing here checks that again.
    /// </summary>
    void onRewardClicked()
    {
        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);

        int addLevel = 1;
        int nextLevel = GenericSingleton<GameManager>.instance.userData.achievements.GetLevel(category) + addLevel;
        int rewardGold = GenericSingleton<GameManager>.instance.userData.achievements.units[category][nextLevel].reward_;
        // Gold and level are written before Save, so the saved data already holds the claim. The
        // unlock call in the callback runs on the editor and on Android whatever the success flag
        // is.
        GenericSingleton<GameManager>.instance.userData.AddTotalGold(rewardGold);
        GenericSingleton<GameManager>.instance.userData.achievements.SetLevel(category, nextLevel);
        GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave, null, delegate(bool success) {
            if(Application.isEditor) {
                GenericSingleton<PlayGameServicesHelper>.instance.unlockAchievement(category, nextLevel);
            } else if(Application.platform == RuntimePlatform.Android) {
                GenericSingleton<PlayGameServicesHelper>.instance.unlockAchievement(category, nextLevel);
            } else if(Application.platform == RuntimePlatform.IPhonePlayer) {
                
            }
        });

        setData(category, nextLevel);
    }

    /// <summary>
    /// Reads the player counter that the category tracks. Any category outside 1 to 9 reads as
    /// zero.
    /// </summary>
    BigInteger getCurrentValue()
    {
        switch(category) {
			case 1: return GenericSingleton<GameManager>.instance.userData.totalSolvedOrder;
			case 2: return GenericSingleton<GameManager>.instance.userData.totalHiredPartTimerCount;
			case 3: return GenericSingleton<GameManager>.instance.userData.totalExpansionCount;
			case 4: return GenericSingleton<GameManager>.instance.userData.maximumBuyRoomFloor;
			case 5: return GenericSingleton<GameManager>.instance.userData.totalUpgradeRoomGradeCount;
			case 6: return GenericSingleton<GameManager>.instance.userData.cumulativeAttendanceCount;
			case 7: return GenericSingleton<GameManager>.instance.userData.totalFiredPartTimerCount;
			case 8: return GenericSingleton<GameManager>.instance.userData.totalSilver;
			case 9: return GenericSingleton<GameManager>.instance.userData.totalWatchingAdCount;
			default: return BigInteger.Zero;
		}
    }
}

/// <summary>
/// One achievement table entry: need_ is the goal compared with getCurrentValue, and reward_ is the
/// gold paid when the level is claimed.
/// </summary>
[System.Serializable]
public class AchievementsConceptData
{
    public int category_ { get; set; }
    public int order_ { get; set; }
    public int step_ { get; set; }
    public string title_ { get; set; }
    public string description_ { get; set; }
    public BigInteger need_ { get; set; }
    public int reward_ { get; set; }
}
