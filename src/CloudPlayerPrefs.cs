/*
 * Keeps play data in memory as key/value pairs, grouped by category, and syncs each category with
 * remote storage through FirebaseHelper as a JSON file named after the category. Load fetches and
 * deserializes a category and replaces its in-memory dictionary. On success it starts a coroutine
 * that calls Save every 30 seconds until StopThreadSavingPeriodly clears the shared flag. The
 * static Get, Set, Has and Delete methods only touch the in-memory dictionaries, so nothing
 * reaches storage until Save serializes the whole category and uploads it, trying up to five
 * times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class CloudPlayerPrefs : GenericSingleton<CloudPlayerPrefs>
{
    public enum PlayDataTopic
    {
        AutoSave,
        InApp,
        GoldUse
    }

    /// <summary>
    /// Static, so every caller shares one store: category name to a key/value map. Values set
    /// locally are int, float or string, but values read back from JSON arrive as whatever Json.NET
    /// picks for object, such as long, double or string.
    /// </summary>
    private static Dictionary<string, Dictionary<string, object>> categories = new Dictionary<string, Dictionary<string, object>>();

    /// <summary>
    /// Guards against running a second periodic-save coroutine; OnSavingPeriodly's loop also reads
    /// it to know when to stop.
    /// </summary>
    private bool savePeriodlyThreadFlag = false;

    public static void DeleteAll(string category)
    {
        if (categories.ContainsKey(category) == false)
        {
            categories.Add(category, new Dictionary<string, object>());
        }
        // Replaces the map rather than clearing it, so any dictionary reference taken earlier
        // keeps its old contents.
        categories[category] = new Dictionary<string, object>();
    }

    public static void DeleteKey(string category, string key)
    {
        if (categories.ContainsKey(category) == false)
        {
            return;
        }
        categories[category].Remove(key);
    }

    /// <summary>
    /// Only a successful fetch overwrites the category; on failure the in-memory data is left as it
    /// was and the callback gets false.
    /// </summary>
    public IEnumerator Load(string category, Action<bool> postLoadAction)
    {
        bool loadSuccess = false;
        string loadJsonString = string.Empty;
        yield return StartCoroutine(FirebaseHelper.instance.loadPlayData(category + ".json",
            delegate (bool success, string jsonString)
            {
                loadSuccess = success;
                loadJsonString = jsonString;
            }));
        if (loadSuccess)
        {
            // An empty body or the literal text null (a missing node) is treated as a fresh, empty
            // category instead of being deserialized.
            if (!string.IsNullOrEmpty(loadJsonString) && loadJsonString != "null")
            {
                categories[category] = JsonConvert.DeserializeObject<Dictionary<string, object>>(loadJsonString);
            }
            else
            {
                categories[category] = new Dictionary<string, object>();
            }
            // Runs on every successful load, but the flag check inside lets only the first call
            // start a saver.
            GenericSingleton<CloudPlayerPrefs>.instance.StartThreadSavingPeriodly(category, 30.0f);
        }
        if (postLoadAction != null)
        {
            postLoadAction(loadSuccess);
        }
    }

    public static float GetFloat(string category, string key, float defaultValue = 0.0f)
    {
        if (HasKey(category, key) == false)
        {
            return defaultValue;
        }
        // Goes through Convert because a value loaded from JSON may be a double or a long rather
        // than a float.
        return (float)Convert.ToDouble(categories[category][key]);
    }

    public static int GetInt(string category, string key, int defaultValue = 0)
    {
        if (HasKey(category, key) == false)
        {
            return defaultValue;
        }
        // Values loaded from JSON come back as long, so the code converts to long first and then
        // casts down to int.
        return (int)Convert.ToInt64(categories[category][key]);
    }

    public static string GetString(string category, string key, string defaultValue = "")
    {
        if (HasKey(category, key) == false)
        {
            return defaultValue;
        }
        return Convert.ToString(categories[category][key]);
    }

    public static bool HasKey(string category, string key)
    {
        if (categories.ContainsKey(category) == false)
        {
            return false;
        }
        Dictionary<string, object> data = categories[category];
        if (data.ContainsKey(key) == false)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Stamps lastPlayedTime before anything else, so it is updated even when the upload is
    /// skipped. While any dialog is playing the upload is skipped; if the main game flag is also
    /// unset, the app signs out and quits instead.
    /// </summary>
    public void Save(string category, PlayDataTopic topic = PlayDataTopic.AutoSave, Dictionary<string, string> metadata = null, Action<bool> postSaveAction = null)
    {
        // Doing this first also makes sure the category exists before SaveInCoroutine indexes
        // categories[category].
        SetString(category, "lastPlayedTime", GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime.ToString());
        if (GenericSingleton<DialogManager>.instance.playingDialogs.Count > 0)
        {
            if(!GenericSingleton<GameManager>.instance.gameMainFlag)
            {
                StartCoroutine(GenericSingleton<FirebaseHelper>.instance.SignOut());
                Application.Quit();
            }
            return;
        }
        StartCoroutine(SaveInCoroutine(category, topic, metadata, postSaveAction));
    }

    private IEnumerator SaveInCoroutine(string category, PlayDataTopic topic = PlayDataTopic.AutoSave, Dictionary<string, string> metadata = null, Action<bool> postSaveAction = null)
    {
        // The snapshot is serialized once, so edits made during the retries are not part of this
        // upload.
        string jsonString = JsonConvert.SerializeObject(categories[category], Formatting.Indented);
        int currentSaveRetryCount = 0;
        int maximumSaveRetryCount = 5;
        // The post-increment test allows exactly five attempts (counts 0 to 4), with one second
        // between them; the wait also follows the last failure, before false is reported.
        while (currentSaveRetryCount++ < maximumSaveRetryCount)
        {
            bool saveSuccess = false;
            yield return StartCoroutine(FirebaseHelper.instance.savePlayData(category + ".json", topic, jsonString, metadata, delegate(bool success)
            {
                saveSuccess = success;
            }));
            if(saveSuccess)
            {
                Debug.Log("Save " + (saveSuccess ? "succeed." : "failed."));
                if(postSaveAction != null)
                {
                    postSaveAction(true);
                }

                // After a successful upload outside the main game screen, the app signs out and
                // quits, so a save made there ends the session.
                if (!GenericSingleton<GameManager>.instance.gameMainFlag)
                {
                    StartCoroutine(GenericSingleton<FirebaseHelper>.instance.SignOut());
                    Application.Quit();
                }
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
        if(postSaveAction != null)
        {
            postSaveAction(false);
        }
        yield break;
    }

    public static void SetFloat(string category, string key, float value)
    {
        if (categories.ContainsKey(category) == false)
        {
            categories.Add(category, new Dictionary<string, object>());
        }

        if (categories[category].ContainsKey(key))
        {
            categories[category][key] = value;
        }
        else
        {
            categories[category].Add(key, value);
        }
    }

    public static void SetInt(string category, string key, int value)
    {
        if (categories.ContainsKey(category) == false)
        {
            categories.Add(category, new Dictionary<string, object>());
        }

        if (categories[category].ContainsKey(key))
        {
            categories[category][key] = value;
        }
        else
        {
            categories[category].Add(key, value);
        }
    }

    public static void SetString(string category, string key, string value)
    {
        if (categories.ContainsKey(category) == false)
        {
            categories.Add(category, new Dictionary<string, object>());
        }
        
        if (categories[category].ContainsKey(key))
        {
            categories[category][key] = value;
        }
        else
        {
            categories[category].Add(key, value);
        }
    }

    /// <summary>
    /// Each call after the first is ignored until StopThreadSavingPeriodly clears the flag, so the
    /// category and period of the first call stay in effect.
    /// </summary>
    public void StartThreadSavingPeriodly(string category, float periodSeconds)
    {
        if(savePeriodlyThreadFlag)
        {
            return;
        }
        savePeriodlyThreadFlag = true;
        StartCoroutine(OnSavingPeriodly(category, periodSeconds));
    }

    public void StopThreadSavingPeriodly()
    {
        savePeriodlyThreadFlag = false;
    }

    private IEnumerator OnSavingPeriodly(string category, float periodSeconds)
    {
        float durationTime = 0.0f;
        while(savePeriodlyThreadFlag)
        {
            yield return null;
            durationTime += Time.deltaTime;
            if(durationTime >= periodSeconds)
            {
                GenericSingleton<CloudPlayerPrefs>.instance.Save(category, CloudPlayerPrefs.PlayDataTopic.AutoSave, null, null);
                // Keeps the overshoot instead of resetting to zero; with a 30 second period and
                // 30.02 seconds accumulated, the next count starts at 0.02.
                durationTime %= periodSeconds;
            }
        }
    }
}
