/*
 * Loads every translation and per-language font from two CSV resources on wake-up and stores them
 * by language. It answers lookups for the current language or for a given one. Setting
 * currentLanguage pushes the change to every LocalizedText registered in texts, so labels on
 * screen refresh at once. Keys may carry an "@local:" prefix, which lookups strip before
 * searching.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class LocalizationManager : GenericSingleton<LocalizationManager>{
    private const string matchingIdRegex = @"@local:(.*)";
    private const string missingTextString = "Localized text not found or empty {0}.";

    /// <summary>
    /// Maps each language to a key-to-text table; each language column of the Localization CSV
    /// fills one inner table.
    /// </summary>
    private Dictionary<SystemLanguage, Dictionary<string, string>> allLocalizedText;
    private Dictionary<SystemLanguage, LocalizationConceptInfo> allLocalizedInfo;

    private SystemLanguage currentLanguage_;
    public SystemLanguage currentLanguage{
        get{return currentLanguage_;}
        set{
            currentLanguage_ = value;
            // The null check matters because Awake sets the language before texts is created.
            if(texts != null && texts.Count > 0){
                foreach(var item in texts){
                    item.UpdateLocalizedText();
                }
            }
        }
    }

    public List<LocalizedText> texts { get; private set; } // Contains references to all the LocalizeText components in the scene so we can easily update them.    

    public override void Awake(){
        base.Awake();

        allLocalizedText = new Dictionary<SystemLanguage, Dictionary<string, string>>();
        fgCSVReader.LoadFromResourceFile("Data/Localization", System.Text.Encoding.GetEncoding(949), 
        (items) => {
            // Runs once per CSV row with a column-name-to-cell map; the Key column gives the row's
            // key for every language.
            string key = items["Key"];

            foreach(string lang in items.Keys){
                if(lang == "Key") continue;
                // Only headers that exactly match a SystemLanguage name, such as "English", become
                // languages; every other column is ignored.
                if(!System.Enum.IsDefined(typeof(SystemLanguage), lang)) continue;
                
                SystemLanguage language = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), lang);
                if(!allLocalizedText.ContainsKey(language)) {
                    allLocalizedText.Add(language, new Dictionary<string, string>());
                }
                
                // On a duplicate key the first row's text is kept, and later rows only log a
                // warning.
                if(allLocalizedText[language].ContainsKey(key)){
                    Debug.LogWarningFormat("The same key \"{0}\" already exists in the localization.", key);
                }
                else{
                    allLocalizedText[language].Add(key, items[lang]);
                }
            }
        });

        allLocalizedInfo = new Dictionary<SystemLanguage, LocalizationConceptInfo>();
        fgCSVReader.LoadFromResourceFile("Data/LocalizationFont", System.Text.Encoding.GetEncoding(949), 
        (items) => {
            if(!System.Enum.IsDefined(typeof(SystemLanguage), items["Language"])) return;
            
            SystemLanguage language = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), items["Language"]);
            string name = items["Name"];
            // Resources.Load returns null for a name that does not load; LocalizedText then keeps
            // its label's own font.
            Font font = Resources.Load<Font>("Font/" + items["Font"]);

            // Dictionary.Add throws on a second row for the same language, so each language may
            // appear only once in this CSV.
            allLocalizedInfo.Add(language, new LocalizationConceptInfo{name = name, font = font});
        });

        // Set default langauge.
        currentLanguage = Application.systemLanguage;
        if(!allLocalizedInfo.ContainsKey(currentLanguage)){
            currentLanguage = SystemLanguage.Korean;
        }

        currentLanguage = SystemLanguage.Korean;

        texts = new List<LocalizedText>();
    }

    // key값에 해당하는 번역값이 있는지 체크합니다.
    public bool HasLocalizedValue(string key){
        return HasLocalizedValue(currentLanguage, key);
    }

    // 지정된 언어에, key값에 해당하는 번역값이 있는지 체크합니다.
    public bool HasLocalizedValue(SystemLanguage language, string key){
        if(!allLocalizedText.ContainsKey(language)) return false;

        // Example: "@local:Title" captures "Title", which is then looked up; a key without the
        // prefix is looked up as given.
        if(Regex.IsMatch(key, matchingIdRegex)){
            GroupCollection group = Regex.Match(key, matchingIdRegex).Groups;
            if(group == null || group.Count < 2) return false;

            key = group[1].Value;
        }

        var localizedText = allLocalizedText[language];

        // A key that is present but has an empty cell counts as missing.
        if(!localizedText.ContainsKey(key) || string.IsNullOrEmpty(localizedText[key])) return false;

        return true;
    }

    // key값에 해당하는 번역값을 반환합니다.
    public string GetLocalizedValue(string key){
        return GetLocalizedValue(currentLanguage, key);
    }

    // 지정된 언어에, key값에 해당하는 번역값을 반환합니다.
    public string GetLocalizedValue(SystemLanguage language, string key){
        // Returns a readable placeholder instead of null. Here it names the key as passed; further
        // down it names the stripped key, e.g. "Localized text not found or empty Title."
        if(!allLocalizedText.ContainsKey(language)) return string.Format(missingTextString, key);

        if(Regex.IsMatch(key, matchingIdRegex)){
            GroupCollection group = Regex.Match(key, matchingIdRegex).Groups;
            if(group == null || group.Count < 2) return string.Format(missingTextString, key);

            key = group[1].Value;
        }

        var localizedText = allLocalizedText[language];

        if(!localizedText.ContainsKey(key) || string.IsNullOrEmpty(localizedText[key])) return string.Format(missingTextString, key);

        return localizedText[key];
    }

    // 현재 언어에 대한 정보를 반환
    public LocalizationConceptInfo GetLocalizedInfo(){
        return GetLocalizedInfo(currentLanguage);
    }

    // 지정된 언어에 대한 정보를 반환
    public LocalizationConceptInfo GetLocalizedInfo(SystemLanguage language){
        // Null for a language with no row in the font CSV.
        if(!allLocalizedInfo.ContainsKey(language)) return null;

        return allLocalizedInfo[language];
    }
}
