/*
 * Drives the achievements screen. Start seeds each category's displayed level one below its stored
 * level, so the first updateItems call treats every category as changed and fills every item. The
 * return button plays the click effect and hides the parent panel. Each UI item is tied to a
 * category by its list position.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Achievements : MonoBehaviour
{
    [SerializeField] List<AchievementsItem> items;
    [SerializeField] Button returnButton;

    private Dictionary<int, int> displayedLevels;

	private void Start()
	{
        var data = GenericSingleton<GameManager>.instance.userData.achievements; 

        displayedLevels = new Dictionary<int, int>();
        foreach (var unit in data.units) {
            var category = unit.Key;
            // Because of the -1, the first refresh never sees a level equal to the stored one.
            displayedLevels.Add(category, data.GetLevel(category) - 1);
        }

		returnButton.onClick.AddListener(()=>{
			GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
			transform.parent.gameObject.SetActive(false);
		});

		updateItems();
	}

	private void Update()
	{
	}

    void updateItems()
    {
        // 업적 데이터
        var data = GenericSingleton<GameManager>.instance.userData.achievements;

        // ui 갱신
        foreach (var pair in items.Select((item, index) => new { item, index })) {
            // The item at index i shows the category whose first stage has order_ equal to i.
            // First throws if no category matches.
            var category = data.units.Where(unit => unit.Value.First().Value.order_ == pair.index).Select(unit => unit.Key).First();

            // 변경 없으면 pass
            if(displayedLevels[category] == data.GetLevel(category)) {
                // Unchanged categories skip setData, so items are rebuilt only when a level has
                // moved.
                continue;
            }

            // 갱신
            displayedLevels[category] = data.GetLevel(category);
            pair.item.setData( category, displayedLevels[category] );
        }
    }
}
