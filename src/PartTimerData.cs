/*
 * Holds one part-timer's state and the rules that change it. That state is its key, its floor and
 * slot placement, its concept and level concept, level, experience, and the four stats with the
 * rates derived from them. SetLevel is the only place that recomputes stats and rates, and it also
 * clears isEmpty. DoWork and ComposeOtherPartTimer add experience up to a cap taken from the
 * highest level concept, then call CheckLevelUp, which repeats SetLevel until the experience fits
 * the level. Changes are saved through DataController. The concept tables come from
 * GameManager.userData, so they must be loaded before any instance is built.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


[System.Serializable]
public class PartTimerData
{
	/// <summary>
	/// Builds an empty, unplaced part-timer (floor 0, slot -1). A missing key is replaced by one
	/// built from the server-time tick count.
	/// </summary>
	public PartTimerData(string key = null)
	{
		isEmpty = true;

		this.key = !string.IsNullOrEmpty(key) ? key : "partTimerData_" + GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime.Ticks.ToString();
		
		floor = 0;
		slot = -1;

		// 무조건 최대 레벨
		if (maximumLevelConcept == null)
		{
			// maximumLevelConcept is static, so only the first construction looks up the highest
			// level key. Every later instance shares that result.
			var maximumLevel = GenericSingleton<GameManager>.instance.userData.partTimerLevelConcepts.Max(level => { return level.Key; });
            maximumLevelConcept = GenericSingleton<GameManager>.instance.userData.partTimerLevelConcepts[maximumLevel];
        }
	}

	/// <summary>
	/// Looks up the concept by number and starts it at level 1. An unknown number leaves the
	/// part-timer with isEmpty still true and no concept.
	/// </summary>
	public PartTimerData(int number, string key = null) : this(key)
	{
		// Concept Data 발견
		// 발견시 해당 Concept Data를 가지고 초기화

		if (!GenericSingleton<GameManager>.instance.userData.partTimerConcepts.ContainsKey(number))
		{
			return;
		}

		concept = GenericSingleton<GameManager>.instance.userData.partTimerConcepts[number];

		if (concept == null)
		{
			return;
		}

		this.SetLevel(1, 0);
	}

    /// <summary>
    /// Copies every field from the source. Calling this() first generates a fresh key, but the copy
    /// then overwrites it, so Clone keeps the original key.
    /// </summary>
    private PartTimerData(PartTimerData partTimerData) : this()
	{
		isEmpty = partTimerData.isEmpty;

		key = partTimerData.key;
		floor = partTimerData.floor;
		slot = partTimerData.slot;

		concept = partTimerData.concept;
		levelConcept = partTimerData.levelConcept;

		level = partTimerData.level;
		experience = partTimerData.experience;

		agility = partTimerData.agility;
		charm = partTimerData.charm;
		luck = partTimerData.luck;
		skill = partTimerData.skill;

		orderProcessingFrequency = partTimerData.orderProcessingFrequency;
		tipGainRate = partTimerData.tipGainRate;
		criticalGainRate = partTimerData.criticalGainRate;
		orderExperienceRate = partTimerData.orderExperienceRate;
	}

	public bool isEmpty { get; private set; }

	public string key { get; set; }

	public int floor { get; private set; }
	public int slot { get; private set; }

	public PartTimerConceptData concept { get; private set; }
	public PartTimerLevelConceptData levelConcept { get; private set; }
	public static PartTimerLevelConceptData maximumLevelConcept { get; private set; }

	public int level { get; private set; }
	public long experience { get; private set; }

	public int agility { get; private set; }        // Dexterity 손기술
	public int charm { get; private set; }          // Charm 매력
	public int luck { get; private set; }   // Critical Rate 행운
	public int skill { get; private set; }          // Processing Skill 조리 기술

	public float orderProcessingFrequency { get; set; } // 주문 처리 주기 초단위 agility에 의해 결정
	public float tipGainRate { get; set; } // 팁을 줄 확률 charm에 의해 결정
	public float criticalGainRate { get; set; } // 필사적 레벨 업 백퍼 % luck에 의해 결정
	public float orderExperienceRate { get; set; } //주문당 획득경험치 skill에 의해 결정

	/// <summary>
	/// The copy gets a new tick-based key, so it can be stored alongside the original.
	/// </summary>
	public PartTimerData CloneWithoutKey()
	{
		PartTimerData clonePartTimerData = new PartTimerData(this);
		clonePartTimerData.key = "partTimerData_" + GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime.Ticks.ToString();

		return clonePartTimerData;
	}

	public PartTimerData Clone()
	{
		return new PartTimerData(this);
	}

	/// <summary>
	/// Requires concept to be set. An unknown level returns before experience or stats change.
	/// </summary>
	public void SetLevel(int level, long experience = 0)
	{
		this.level = level;

		if (!GenericSingleton<GameManager>.instance.userData.partTimerLevelConcepts.ContainsKey(this.level))
		{
			return;
		}
		this.levelConcept = GenericSingleton<GameManager>.instance.userData.partTimerLevelConcepts[level];

		this.experience = experience;

		// Raises experience to at least the level's starting value (maximum minus need). For
		// example, with maximum 300 and need 200, SetLevel(2, 0) stores 100.
		if (this.experience < this.levelConcept.maximumExperience_ - this.levelConcept.needExperience_)
		{
			this.experience = this.levelConcept.maximumExperience_ - this.levelConcept.needExperience_;
		}
		// 스탯은 레벨에 따라 변하므로 여기서 체크
		// 기본 스탯
		this.agility = (this.concept.agility_ + (this.level - 1) * 2);
		// Each stat grows by 2 per level above 1. A concept value of 10 at level 3 gives 14.
		this.charm = this.concept.charm_ + (this.level - 1) * 2;
		this.luck = this.concept.luck_ + (this.level - 1) * 2;
		this.skill = this.concept.skill_ + (this.level - 1) * 2;

		// 오더 주기
		orderProcessingFrequency = 130 - 0.5f * agility;
		// 레벨업 카드 강화 적용.
		orderProcessingFrequency = orderProcessingFrequency / (100 + GenericSingleton<GameManager>.instance.userData.reinforceBasicPartTimerProcessingSpeedPerOrderBonusRate) * 100;
		// The derived rates are linear in the stats. With agility 14, the cycle is 130 − 7 = 123
		// before the bonus. A 20 bonus rate then gives 123 / 120 × 100 = 102.5.
		tipGainRate = 2 * charm - 10;

		criticalGainRate = 0.39f * luck;
		orderExperienceRate = 2 * skill - 10;

		isEmpty = false;
	}

	public void SetLevelWithAdsRate()
	{
		// 광고 레벨 획득 확률에 따라 레벨을 가져온다
		var weightedLevels = new List<int>();

		foreach (var levelEntry in GenericSingleton<GameManager>.instance.userData.partTimerLevelConcepts)
		{
			// Each level appears in the pool once per whole percent of its ads rate. A rate of 0.5
			// adds 50 entries, and 0.005 truncates to 0 entries, so that level can never be
			// picked.
			int weight = (int)(levelEntry.Value.pickUpWithAdsRate_ * 100);
			for (int j = 0; j < weight; j++)
			{
				weightedLevels.Add(levelEntry.Key);
			}
		}

		// The pool needs at least one entry. Random.Range with int bounds excludes the upper
		// bound, so every pool index can be drawn.
		SetLevel(weightedLevels[UnityEngine.Random.Range(0, weightedLevels.Count)]);
	}

	public void SetLevelWithGoldRate()
	{
		// 골드 레벨 획득 확률에 따라 레벨을 가져온다
		var weightedLevels = new List<int>();

		foreach (var levelEntry in GenericSingleton<GameManager>.instance.userData.partTimerLevelConcepts)
		{
			// Built the same way as the ads pool, but from the gold pick-up rate.
			int weight = (int)(levelEntry.Value.pickUpWithGoldRate_ * 100);
			for (int j = 0; j < weight; j++)
			{
				weightedLevels.Add(levelEntry.Key);
			}
		}

		SetLevel(weightedLevels[UnityEngine.Random.Range(0, weightedLevels.Count)]);
	}

	/// <summary>
	/// Integer division groups floors in fives: floors 1–5 add 1, floors 6–10 add 2, and floor 0
	/// also adds 1 because (-1) / 5 truncates to 0.
	/// </summary>
	public bool DoWork()
	{
		// 몇층이냐에 따라 오르는 경혐치량이 다르다
		long experienceValue = (this.floor - 1) / 5 + 1;

		// Capping the gain keeps experience from ever passing the highest level's maximum.
		experienceValue = System.Math.Min(experienceValue, maximumLevelConcept.maximumExperience_ - this.experience);
		this.experience += experienceValue;

		// 레벨업 체크
		bool isLeveledUp = CheckLevelUp();

		// Saves on every call, and returns true when at least one level was gained.
		GenericSingleton<DataController>.instance.SavePartTimerData(this);

		return isLeveledUp;
	}

	/// <summary>
	/// Adds each same-concept partner's total experience to this part-timer and removes that
	/// partner from the inventory. All partners are handled before one final save.
	/// </summary>
	public bool ComposeOtherPartTimer(List<PartTimerData> partTimers)
	{
		// 레벨업 체크
		bool isLeveledUp = false;

		// 다른 Concept PartTimer를 섞는 작업
		foreach (PartTimerData partTimer in partTimers)
		{
			// Partners with a different concept are skipped and stay in the inventory.
			if (partTimer.concept.number_ != this.concept.number_) continue;
			// Once experience reaches the overall cap, any remaining partners are skipped and not
			// removed.
			if (this.experience == maximumLevelConcept.maximumExperience_) continue;

			long experienceValue = partTimer.experience;

			experienceValue = System.Math.Min(experienceValue, maximumLevelConcept.maximumExperience_ - this.experience);
			this.experience += experienceValue;

			// 레벨업 체크
			if (CheckLevelUp())
			{
				isLeveledUp = true;
			}

			GenericSingleton<GameManager>.instance.RemovePartTimerFromInventory(partTimer, false);
		}

		GenericSingleton<DataController>.instance.SavePartTimerData(this);

		return isLeveledUp;
	}

	/// <summary>
	/// Loops because one gain can cross several thresholds. SetLevel carries the experience
	/// forward, and the loop stops at the highest level.
	/// </summary>
	private bool CheckLevelUp()
	{
		bool isLevelUp = false;

		while (experience >= levelConcept.maximumExperience_ && level < maximumLevelConcept.level_)
		{
			SetLevel(level + 1, experience);
			isLevelUp = true;
		}

		return isLevelUp;
	}

	/// <summary>
	/// With needToSave false, only the placement fields change, so the caller decides when to save.
	/// </summary>
	public void PlaceInSlots(int floor, int slot, bool needToSave = true)
	{
		this.floor = floor;
		this.slot = slot;

		if (needToSave == true)
		{
			GenericSingleton<DataController>.instance.SavePartTimerData(this);
		}
	}
}
