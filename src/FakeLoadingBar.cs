/*
 * Drives the startup screen: a slider and status text advance in stages while the game checks
 * server time, compares its version with a remotely published one, signs in, and loads the saved
 * play data. Each stage runs inside the completion callback or after the previous stage ends, so
 * the order is time sync, version check, sign-in, load, and then applying options and migrating
 * saves by build number. Any failure shows a popup whose button quits the app. Saved data is
 * upgraded according to its stored build number before the main game screen is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class FakeLoadingBar : MonoBehaviour 
{
	/// <summary>
	/// Length of the progress run used by Faking; set in the inspector.
	/// </summary>
	[SerializeField]
	float waitTimeSec = 30f;

	[SerializeField]
	Slider loadingBar;
	[SerializeField]
	Text statusText;

	/// <summary>
	/// Server-time start and total duration in ticks for Faking's progress calculation.
	/// </summary>
	System.DateTime beginTime;
	long waitTimeTicks;

	private delegate void CompleteLoadingFunc();

	/// <summary>
	/// The server-time handler is assigned only after the first slider step finishes, and it sends
	/// either the failure popup or the next stage into checkAppVersions.
	/// </summary>
	public void InitScreen()
	{
		if (loadingBar != null)
		{
			loadingBar.value = 0f;
		}
			
        StartCoroutine(SmoothLoadingSlider(0.1f, loadingBar, GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Loading_NetworkConfig"), statusText, delegate ()
        {
            gameObject.GetComponent<FlowText>().InitText();
            //먼저 서버 타임 체크
            GenericSingleton<GlobalTimeServerManager>.instance.IsDone = (bool isDone) =>
            {

                // A failed time sync stops the sequence here, so no later stage runs.
                if (!isDone)
                {
                    string _title = "인터넷 연결 실패";
                    Sprite _icon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Options");
                    string _message = "인터넷 연결에 실패했습니다. 확인후 다시 실행해주세요.";
                    GenericSingleton<GameManager>.instance.ShowCommonPopup(_title, _message, _icon, false, false , delegate ()
                    {
                        Application.Quit();
                    });

                    quit();
                    return;
                }

                StartCoroutine(SmoothLoadingSlider(0.2f, loadingBar, GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Loading_ServerTimeSync"), statusText, delegate ()
                {
                    StartCoroutine(checkAppVersions());
                }));
            };
        }));
	}

	/// <summary>
	/// Expects the fetched text to hold a version string and a force flag separated by /-/, such as
	/// 1.2.0-release.3+30 /-/ true. Any network error, or text without the separator, leads to the
	/// popup whose button quits.
	/// </summary>
	private IEnumerator checkAppVersions()
	{
		string returnText = string.Empty;
		string latestVersion = "[Unknown]";
		bool updateForce = false;
		string url = "https://version-check.example/latestVersion";
		using (WWW www = new WWW(url)) 
        {
			yield return www;
			if (string.IsNullOrEmpty (www.error)) 
            {
				returnText = www.text;
			}
		}
		if (!string.IsNullOrEmpty (returnText) && Regex.IsMatch (returnText, @"\s*/-/\s*")) {
			List<string> splitVersion = Regex.Split (returnText, @"\s*/-/\s*").ToList ();
			latestVersion = splitVersion [0];
			// bool.Parse accepts only true or false (any case); other text throws.
			updateForce = bool.Parse (splitVersion [1]);

			int latestMajor = 0, latestMinor = 0, latestMaintenance = 0, latestDistNum = 0, latestBuildNum = 0;
			string latestDistIden = string.Empty;
			parseVersionString(latestVersion, ref latestMajor, ref latestMinor, ref latestMaintenance, ref latestDistIden, ref latestDistNum, ref latestBuildNum);

			int currentMajor = 0, currentMinor = 0, currentMaintenance = 0, currentDistNum = 0, currentBuildNum = 0;
			string currentDistIden = string.Empty;
			// Only the build numbers are compared below; if either string fails to parse, its
			// build number stays 0.
			parseVersionString(UnityEngine.Application.version, ref currentMajor, ref currentMinor, ref currentMaintenance, ref currentDistIden, ref currentDistNum, ref currentBuildNum);

			// With a latest build of 30 and a current build of 28, the prompt is shown; at 28 and
			// 28 loading simply continues.
			if (latestBuildNum > currentBuildNum) 
            {
                string _title = "업데이트 안내";
                Sprite _icon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Options");
                string _message = "구글 플레이스토어를 통해 최신 버전으로 업데이트 하시기 바랍니다.";
                GenericSingleton<GameManager>.instance.ShowCommonPopup(_title, _message, _icon, false, false , delegate ()
                {
                    // A forced update opens the store page (in the editor, or on Android) and
                    // quits. Otherwise the popup closes and loading goes on as if no update were
                    // found.
                    if (updateForce)
                    {
                        if (Application.isEditor)
                        {
                            Application.OpenURL("https://play.google.com/store/apps/details?id=com.ralrilor.AnotherWorld");
                        }
                        else if (Application.platform == RuntimePlatform.Android)
                        {
                            Application.OpenURL("market://details?id=com.ralrilor.AnotherWorld");
                        }
                        Application.Quit();
                    }
                    else
                    {
                        GenericSingleton<GameManager>.instance.HideCommonPopup();
                        StartCoroutine(SmoothLoadingSlider(0.3f, loadingBar, GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Loading_VersionCheck"), statusText, delegate ()
                        {
                            StartCoroutine(loadUserData());
                        }));
                    }
                });
			} 
            else 
            {
                StartCoroutine(SmoothLoadingSlider(0.3f, loadingBar, GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Loading_VersionCheck"), statusText, delegate ()
                {
                    StartCoroutine(loadUserData());
                }));
			}
		} 
        else 
        {

            string _title = "인터넷 연결 실패";
            Sprite _icon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Options");
            string _message = "인터넷 연결에 실패했습니다. 확인후 다시 실행해주세요.";
            GenericSingleton<GameManager>.instance.ShowCommonPopup(_title, _message, _icon, false, false , delegate ()
            {
                Application.Quit();
            });
		}
	}

	/// <summary>
	/// Each stage must succeed before the next starts; a failed sign-in or load shows a popup that
	/// quits, and the coroutine ends.
	/// </summary>
	private IEnumerator loadUserData()
	{
		bool success = false;
		//Sign in
		yield return StartCoroutine(signIn (delegate(bool success_) {
			success = success_;
		}));
		if (!success) 
        {
            string _title = "로그인 실패";
            Sprite _icon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Options");
            string _message = "로그인에 실패했습니다. 다시 실행해주세요.";
            GenericSingleton<GameManager>.instance.ShowCommonPopup(_title, _message, _icon, false, false , delegate ()
            {
                Application.Quit();
            });

            yield break;
		}

		// The slider step waits for sign-in to finish, so the bar never runs ahead of the work.
		yield return StartCoroutine (SmoothLoadingSlider (0.4f, loadingBar, GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Loading_LoginGooglePlay"), statusText));

		//Load
		yield return StartCoroutine(load (delegate (bool success_) {
			success = success_;
		}));
		if (!success) 
        {
            string _title = "저장 데이터 로딩 실패";
            Sprite _icon = TextureManager.loadAtlasOfSprite("AtlasIMG/Other_Atlas|Icon_Options");
            string _message = "저장 데이터 로딩에 실패했습니다. 다시 실행해주세요.";
            GenericSingleton<GameManager>.instance.ShowCommonPopup(_title, _message, _icon, false, false , delegate ()
            {
                Application.Quit();
            });
            yield break;
		}

		yield return StartCoroutine (SmoothLoadingSlider (0.5f, loadingBar, GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Loading_LoadSavedData"), statusText));

		//Handle data after load
		OnLoadedSavedData ();

		//Compatibility
		yield return StartCoroutine (SmoothLoadingSlider (0.6f, loadingBar, GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Loading_ProcessCompatibility"), statusText));

		//Load Main
		StartCoroutine(SmoothLoadingSlider(1.0f, loadingBar, GenericSingleton<LocalizationManager>.instance.GetLocalizedValue("Loading_LoadMainGame"), statusText, delegate()
        {
			// Runs only after the slider reaches full, which is the last stage of startup.
			GenericSingleton<GameManager>.instance.ShowScreen (GameManager.ScreenMode.GameMain);
		}));
	}

	/// <summary>
	/// Up to five attempts one second apart; the callback gets true on the first success, otherwise
	/// false after the last wait.
	/// </summary>
	private IEnumerator signIn(Action<bool> resultCallback)
	{
		int currentSignInRetryCount = 0;
		int maximumSignInRetryCount = 5;
		while (currentSignInRetryCount++ < maximumSignInRetryCount) 
        {
			bool success = false;
			yield return StartCoroutine (FirebaseHelper.instance.SignIn (delegate(bool success_) {
				success = success_;
			}));
			if (success) 
            {
				if (resultCallback != null) 
                {
					resultCallback (true);
				}
				yield break;
			}
			Debug.LogError ("Ralrinex : Failed to sign in.");
			yield return new WaitForSeconds (1.0f);
		}
		if (resultCallback != null) 
        {
			resultCallback (false);
		}
		quit ();
	}

	/// <summary>
	/// Retries the cloud load of the play category with the same five-attempt, one-second pattern
	/// as signIn. A successful load also starts the periodic save.
	/// </summary>
	private IEnumerator load(Action<bool> resultCallback)
	{
		int currentLoadRetryCount = 0;
		int maximumLoadRetryCount = 5;
		while (currentLoadRetryCount++ < maximumLoadRetryCount) 
        {
			bool success = false;
            yield return StartCoroutine(CloudPlayerPrefs.instance.Load("play", delegate (bool success_) {
				success = success_;
			}));
			if (success) 
            {
				if (resultCallback != null) 
                {
					resultCallback (true);
				}
				yield break;
			}
			Debug.LogError ("Ralrinex : Failed to load saved data.");
			yield return new WaitForSeconds (1.0f);
		}
		if (resultCallback != null) 
        {
			resultCallback (false);
		}
		quit ();
	}

	/// <summary>
	/// Must run after the load, since it reads options and the saved version from the loaded
	/// category.
	/// </summary>
	private void OnLoadedSavedData()
	{
		// Clearing here comes before the version read, so a cleared store takes the
		// missing-version path in processByVersion.
		if (GenericSingleton<GameManager>.instance.startWithAllDataClear) 
        {
            CloudPlayerPrefs.DeleteAll("play");
		}

		int savedMajor = 0, savedMinor = 0, savedMaintenance = 0, savedDistNum = 0, savedBuildNum = 0;
		string savedDistIden = string.Empty;
		// A missing or malformed saved version returns false, which processByVersion treats as no
		// usable save.
		bool versionCheck = parseVersionString(CloudPlayerPrefs.GetString("play", "saved_game_version", string.Empty), ref savedMajor, ref savedMinor, ref savedMaintenance, ref savedDistIden, ref savedDistNum, ref savedBuildNum);
		processByVersion(savedBuildNum, versionCheck);

		bool _bgmMute = bool.Parse(CloudPlayerPrefs.GetString("play", "option_BgmMute", false.ToString()));
		GenericSingleton<BGMPlayer>.instance.Mute = _bgmMute;

		bool _effectMute = bool.Parse(CloudPlayerPrefs.GetString("play", "option_EffectMute", false.ToString()));
		GenericSingleton<EffectPlayer>.instance.Mute = _effectMute;

		GameSetting.Quality _quality = (GameSetting.Quality)Enum.Parse(typeof(GameSetting.Quality), CloudPlayerPrefs.GetString("play", "option_Quality", GameSetting.Quality.High.ToString()));
		GenericSingleton<GameSetting>.instance.quality = _quality;
		// The quality enum's numeric value is used directly as the target frame rate.
		Application.targetFrameRate = (int)_quality;
        
        GenericSingleton<BGMPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.bgmLoading, true);
    }


    private IEnumerator Faking()
	{
		beginTime = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
        // Adding and then subtracting the wait converts seconds to ticks; 30 seconds gives
        // 300,000,000 ticks.
        waitTimeTicks = beginTime.AddSeconds(waitTimeSec).Subtract(beginTime).Ticks;

        while(true)
		{
			DateTime now = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
            long diff = now.Subtract(beginTime).Ticks;

			float value = 1.0f;

			if (diff < waitTimeTicks) 
			{
				// Fraction of the wait elapsed; 15 seconds into a 30 second wait sets the bar to
				// 0.5. Once the wait has passed, the main screen is shown and the loop ends.
				value = (float)diff / (float)waitTimeTicks;
			} 
			else
			{
				GenericSingleton<GameManager>.instance.ShowScreen(GameManager.ScreenMode.GameMain);
				break;
			}

			if (loadingBar != null) 
			{
				loadingBar.value = value;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Moves the slider from its current value up to percentage in steps of 0.01, then calls
	/// complete.
	/// </summary>
	private IEnumerator SmoothLoadingSlider(float percentage, Slider slider, string text, Text uiText, CompleteLoadingFunc complete = null)
	{
		// If the slider is already at or past the target, gap is not positive and the loop runs at
		// most once, so complete runs almost at once.
		float gap = percentage - slider.value;
		float beginValue = slider.value;

		uiText.text = text;
		// Going from 0.1 to 0.2 takes about ten steps. Float accumulation can stop the last step
		// just short of the target.
		for (float f = 0f; f <= gap; f += 0.01f)
		{
			slider.value = beginValue + f;
			yield return new WaitForSeconds (Time.deltaTime * 0.01f);
		}

		if(complete != null)
		{
			complete();
		}
	}

	private void quit()
	{
	}

	/// <summary>
	/// Parses major.minor.maintenance-identifier.distribution+build, where the identifier is alpha,
	/// beta, rc or release. For example, 1.2.3-beta.4+25 gives 1, 2, 3, beta, 4 and 25. The pattern
	/// is not anchored, so a match inside longer text is accepted.
	/// </summary>
	private bool parseVersionString(string versionString, ref int majorNumber, ref int minorNumber, ref int maintenanceNumber, ref string distributionIdentifier, ref int distributionNumber, ref int buildNumber)
	{
		string pattern = @"([0-9]+)\.([0-9]+)\.([0-9]+)-(alpha|beta|rc|release)\.([0-9]+)\+([0-9]+)";
		if (!Regex.IsMatch (versionString, pattern)) 
        {
			return false;
		}
		GroupCollection matches = Regex.Match (versionString, pattern).Groups;
		// A match has seven groups: the whole match plus the six captures. On false the ref values
		// are left unchanged.
		if (matches == null || matches.Count != 7) 
        {
			return false;
		}
		majorNumber = int.Parse (!string.IsNullOrEmpty (matches [1].Value) ? matches [1].Value : "0");
		minorNumber = int.Parse (!string.IsNullOrEmpty (matches [2].Value) ? matches [2].Value : "0");
		maintenanceNumber = int.Parse (!string.IsNullOrEmpty (matches [3].Value) ? matches [3].Value : "0");
		distributionIdentifier = matches [4].Value;
		distributionNumber = int.Parse (!string.IsNullOrEmpty (matches [5].Value) ? matches [5].Value : "0");
		buildNumber = int.Parse (!string.IsNullOrEmpty (matches [6].Value) ? matches [6].Value : "0");
		return true;
	}

	/// <summary>
	/// Applies upgrades in order of build number, so an old save passes through every step whose
	/// threshold is above its build. A save that cannot be parsed is wiped and started fresh.
	/// </summary>
	private void processByVersion(int beforeBuildNumber, bool versionCheck)
	{
		if (versionCheck) 
        {
			// Saves from before build 8 are discarded entirely, but still go through the later
			// steps.
			if (beforeBuildNumber < 8) 
            {
                CloudPlayerPrefs.DeleteAll("play");
			}

            // Run after any wipe so that user data is built from whatever remains in the store.
            GenericSingleton<GameManager>.instance.userData.InitData(true);

			// The dialog flags depend on whether any room or plant was bought: a player with
			// nothing bought gets dialogs on and the option off, anyone else the reverse.
			if (beforeBuildNumber < 12) 
            {
                if (GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought() == 0 && GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfPlantsBought() == 0) 
                {
                    CloudPlayerPrefs.SetString("play", DialogManager.dialogEnabledKey, true.ToString());
                    CloudPlayerPrefs.SetString("play", DialogManager.optionDialogEnabledKey, false.ToString());
				} 
                else 
                {
                    CloudPlayerPrefs.SetString("play", DialogManager.dialogEnabledKey, false.ToString());
                    CloudPlayerPrefs.SetString("play", DialogManager.optionDialogEnabledKey, true.ToString());
				}
			}

			// Unlocks every achievement level from 1 up to the current level for each base part
			// timer; a unit at level 3 sends three unlock calls.
			if (beforeBuildNumber < 25)
            {
                foreach (KeyValuePair<int, Dictionary<int, AchievementsConceptData>> _key in GenericSingleton<GameManager>.instance.userData.achievements.units)
                {
                    int _basePartTimerNumber = _key.Key;
                    int _achievementLevel = GenericSingleton<GameManager>.instance.userData.achievements.GetLevel(_basePartTimerNumber);
                    for(int _level = 1; _level <= _achievementLevel; _level ++)
                    {
                        GenericSingleton<PlayGameServicesHelper>.instance.unlockAchievement(_basePartTimerNumber, _level, null);
                    }
                }
            }
		} 
        else 
        {
            // Wipes the store, builds default user data, and sets dialog flags as for a brand-new
            // player.
            CloudPlayerPrefs.DeleteAll("play");
            GenericSingleton<GameManager>.instance.userData.InitData(true);
            CloudPlayerPrefs.SetString("play", DialogManager.dialogEnabledKey, true.ToString());
            CloudPlayerPrefs.SetString("play", DialogManager.optionDialogEnabledKey, false.ToString());
		}

        // Records the running version, so the migrations above run again only when a newer build
        // meets an older save.
        CloudPlayerPrefs.SetString("play", "saved_game_version", Application.version);

        // Falls back to the current server time when no time was saved, which makes the gap zero.
        GenericSingleton<GameManager>.instance.lastPlayedTime = DateTime.Parse(CloudPlayerPrefs.GetString("play", "lastPlayedTime", GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime.ToString()));
        DateTime _now = GenericSingleton<GlobalTimeServerManager>.instance.GetRealTime;
        // A gap of five minutes or more stops the periodic autosave and marks the session as a
        // break.
        if ((_now - GenericSingleton<GameManager>.instance.lastPlayedTime).TotalMinutes >= 5.0)
        {
            GenericSingleton<GameManager>.instance.isBreakingTime = true;
            GenericSingleton<CloudPlayerPrefs>.instance.StopThreadSavingPeriodly();
        }
        else
        {
            GenericSingleton<GameManager>.instance.isBreakingTime = false;
        }

        //Can play dialog
        GenericSingleton<DialogManager>.instance.enabled = true;
    }
}
