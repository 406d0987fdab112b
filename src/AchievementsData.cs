/*
 * Loads achievement stages from a bundled CSV decoded with code page 949, grouped by category and
 * then by step. Each category's reached level is kept in CloudPlayerPrefs under the "play" group.
 * InitData must run before GetLevel or SetLevel, because it creates both dictionaries. Only
 * categories that appear in the CSV get a level. GetLevel returns -1 for any other category, and
 * SetLevel ignores it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AchievementsData
{
    // 카테고리별 수준
    const string currentLevelPrefix = "userData_achievements_category_";
    public Dictionary<int, Dictionary<int, AchievementsConceptData>> units { get; private set; }
    private Dictionary<int, int> currentLevels { get; set; }

    public void InitData()
    {
        units = new Dictionary<int, Dictionary<int, AchievementsConceptData>>();
        currentLevels = new Dictionary<int, int>();

        // The callback runs once per CSV row and receives the row's fields keyed by column header.
        fgCSVReader.LoadFromResourceFile("Data/AchievementsConcept", System.Text.Encoding.GetEncoding(949), (Dictionary<string, string> item) => {
            // 데이터 추출
            var categoryIndex = int.Parse(!string.IsNullOrEmpty(item["index"]) ? item["index"] : "0"); // 인덱스
            // The category is the row index divided by 1000 with integer division, so index 2005
            // gives category 2. Empty numeric fields become 0, and non-numeric text throws
            // FormatException. The "필요 수치" field has no empty check and is parsed as it stands.
            var data = new AchievementsConceptData {
                category_ = categoryIndex / 1000,
                order_ = int.Parse(!string.IsNullOrEmpty(item["order"]) ? item["order"] : "0"), // 카테고리 내 순서
                step_ = int.Parse(!string.IsNullOrEmpty(item["단계"]) ? item["단계"] : "0"),    // 증가 단계
                title_ = item["제목"],                                                        // 이름
                description_ = item["내용"],
                need_ = MassiveNumber.BigInteger.Parse(item["필요 수치"]),    // 필요 수치
                reward_ = int.Parse(!string.IsNullOrEmpty(item["보상 골드"]) ? item["보상 골드"] : "0"), // 보상 골드
            };

            // 추가
            if (!units.ContainsKey(data.category_)) {
                // The first row seen for a category creates its stage table and loads its saved
                // level, which is 0 when nothing is stored.
                units.Add(data.category_, new Dictionary<int, AchievementsConceptData>());

                var level = 0;
                if (CloudPlayerPrefs.HasKey("play", currentLevelPrefix + data.category_.ToString()))
                    level = int.Parse(CloudPlayerPrefs.GetString("play", currentLevelPrefix + data.category_.ToString(), "0"));

                currentLevels.Add(data.category_, level);
            }

            // 단계별
            units[data.category_].Add(data.step_, data);
        });
    }

    public int GetLevel(int category)
    {
        if (!currentLevels.ContainsKey(category)) {
            return -1;
        }

        return currentLevels[category];
    }

    public void SetLevel(int category, int level)
    {
        if (!currentLevels.ContainsKey(category)) {
            return;
        }

        currentLevels[category] = level;
        // The level is saved as a decimal string, for example under
        // "userData_achievements_category_2" for category 2, which is the key that InitData reads
        // back.
        CloudPlayerPrefs.SetString("play", currentLevelPrefix + category.ToString(), level.ToString());
    }
}
