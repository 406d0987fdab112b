using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class PlayGameServicesHelper : GenericSingleton<PlayGameServicesHelper>
{
	#region MonoBehaviour LifeCycle
    public override void Awake()
    {
        base.Awake();

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            // requests an ID token be generated.  This OAuth token can be used to
            // identify the player to other services such as Firebase.
            .RequestIdToken()
            .RequestServerAuthCode(false /* Don't force refresh */)
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        // Note: if NOT call it,
        // - UnityEngine.Social.localUser and GooglePlayGames.Startup > GooglePlayGamesPlatform -> InternalInit (mDebugLog) >  throws error

        PlayGamesPlatform.DebugLogEnabled = false;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        // Google Play Games Login - Alternative Method #2
        // https://github.com/playgameservices/play-games-plugin-for-unity#obtaining-an-oauth-token-for-google-sign-in-services-without-firebase-use
    }

    #endregion

    #region Interface Methods
    public void SignIn(Action<bool, string> resultCallback)
    {
        Social.localUser.Authenticate((bool success) =>
        {
            string serverAuthCode = null;

            if (success)
            {
                serverAuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();

                // The firebaseAuthCode can be used by your game server to 
                // get the access code which can be used to make requests
                // to Google and other supported services.
            }

            if (resultCallback != null)
                resultCallback(success, serverAuthCode);
        });
    }

    public void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }
    #endregion    

    public void showAchievement()
    {
        Social.ShowAchievementsUI();
    }

    public void unlockAchievement(int category, int step, Action<bool> resultCallback = null)
    {
        string stepString = string.Format("achievement___{0}", step);
        if (category > 1)
            stepString += "_" + category.ToString();

        string achievementId = typeof(GooglePlayGameServicesIDs).GetField(stepString).GetRawConstantValue() as string;

        Social.ReportProgress(achievementId, 100f, (bool success) => {
            if (resultCallback != null)
                resultCallback(success);
        });
    }

    public void showLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    public void postScoreToLeaderboard(int category, long value, Action<bool> resultCallback = null)
    {
        // int category, int score
        //		* 1: Daily
        //		* 2: Year
        string leaderboardId = string.Empty;

        switch (category)
        {
            case 1:
                leaderboardId = GooglePlayGameServicesIDs.leaderboard_leaderboard___daily___attendance;
                break;
            case 2:
                leaderboardId = GooglePlayGameServicesIDs.leaderboard_leaderboard___accumulate___attendance;
                break;
        }

        Social.ReportScore(value, leaderboardId, (bool success) => {
            if (resultCallback != null)
                resultCallback(success);
        });
    }
}
