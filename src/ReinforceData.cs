/*
 * Loads reinforcement definitions from a CSV resource into a type, category, step table and tracks
 * each category's purchased level, read from and written to CloudPlayerPrefs under the play scope.
 * InitData must run before units, GetLevel or SetLevel are used, since it creates both
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MassiveNumber;

[Serializable]
public class ReinforceData
{
    public Dictionary<ReinforceType, Dictionary<int, Dictionary<int, ReinforceConceptData>>> units { get; private set; }
    private Dictionary<ReinforceType, Dictionary<int, int>> currentLevels { get; set; }

    private const string currentLevelPrefix = "userData_Reinforce_category_";

    public void InitData()
    {
        units = new Dictionary<ReinforceType, Dictionary<int, Dictionary<int, ReinforceConceptData>>>();
        currentLevels = new Dictionary<ReinforceType, Dictionary<int, int>>();

        //CSV 파일을 읽어 딕셔너리 생성
        fgCSVReader.LoadFromResourceFile("Data/ReinforceConcept", Encoding.GetEncoding(949), (item) =>
        {
            // The index column packs type and category: e.g. 10030002 gives type value 1 (10030002
            // / 10000000) and category 3 (1003 % 1000); an empty index becomes 0.
            int index = string.IsNullOrEmpty(item["index"]) ? 0 : int.Parse(item["index"]);
            var type = (ReinforceType)(index / 10000000);
            if (!units.ContainsKey(type))
            {
                units.Add(type, new Dictionary<int, Dictionary<int, ReinforceConceptData>>());
                currentLevels.Add(type, new Dictionary<int, int>());
            }

            var concept = new ReinforceConceptData
            {
                category_ = index / 10000 % 1000,
                order_ = string.IsNullOrEmpty(item["순서"]) ? 0 : int.Parse(item["순서"]),
                step_ = string.IsNullOrEmpty(item["단계"]) ? 0 : int.Parse(item["단계"]),
                title_ = item["제목"],
                description_ = item["설명"],
                effect_ = item["효과 설명"],
                effectValue_ = string.IsNullOrEmpty(item["효과"]) ? 0 : float.Parse(item["효과"], CultureInfo.InvariantCulture),
                purchaseAmount_ = BigInteger.Parse(item["비용"]),
                enableAmount_ = BigInteger.Parse(item["해금기준(노하우)"])
            };

            // The level is read once, when a category is first seen, from a key of the prefix plus
            // the enum name and category, e.g. userData_Reinforce_category_Basic3; it stays 0 when
            // no key exists.
            if (!units[type].ContainsKey(concept.category_))
            {
                units[type].Add(concept.category_, new Dictionary<int, ReinforceConceptData>());

                int currentLevel = 0;
                if (CloudPlayerPrefs.HasKey("play", currentLevelPrefix + $"{type}" + concept.category_))
                    currentLevel = int.Parse(CloudPlayerPrefs.GetString("play", currentLevelPrefix + $"{type}" + concept.category_, "0"));
                currentLevels[type].Add(concept.category_, currentLevel);
            }
            // A repeated step number within one category makes Dictionary.Add throw.
            units[type][concept.category_].Add(concept.step_, concept);
        });
    }

    /// <summary>
    /// Returns -1 for a category with no entry under its type; a type that was never loaded throws
    /// from the dictionary indexer.
    /// </summary>
    public int GetLevel(ReinforceType type, int category)
    {
        if (!currentLevels[type].ContainsKey(category))
            return -1;

        return currentLevels[type][category];
    }

    /// <summary>
    /// Unknown categories are ignored; otherwise the level is updated in memory and written as a
    /// string under the same key InitData reads.
    /// </summary>
    public void SetLevel(ReinforceType type, int category, int level)
    {
        if (!currentLevels[type].ContainsKey(category))
            return;

        currentLevels[type][category] = level;
        CloudPlayerPrefs.SetString("play", currentLevelPrefix + $"{type}" + category, level.ToString());
    }
}
