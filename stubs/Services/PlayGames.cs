// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): authenticates a stand-in
// player, hands out a server auth code derived from the player, records and acknowledges achievement and score
// reports, and logs the UI calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        internal bool requestIdToken;
        internal bool requestServerAuthCode;

        public class Builder
        {
            readonly PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration();

            public Builder RequestIdToken() { configuration.requestIdToken = true; return this; }
            /// <summary>
            /// forceRefresh is ignored here.
            /// </summary>
            public Builder RequestServerAuthCode(bool forceRefresh) { configuration.requestServerAuthCode = true; return this; }
            public PlayGamesClientConfiguration Build() { return configuration; }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance;

        readonly PlayGamesClientConfiguration configuration;
        bool signedIn;

        // 기록: 보고된 업적 진행도(id -> %)와 리더보드 점수(id -> score).
        public readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();
        public readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();

        PlayGamesPlatform(PlayGamesClientConfiguration configuration) { this.configuration = configuration; }

        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform(new PlayGamesClientConfiguration())); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }
        public string id { get { return signedIn ? "g10000000000000000001" : "0"; } }
        public string userName { get { return signedIn ? "Stand-in Player" : ""; } }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds at once, without UI, and the callback runs before
            // Authenticate returns; the real plugin can fail or need user action.
            signedIn = true;
            Log("signed in as " + userName);
            if (callback != null)
                callback(true);
        }

        public string GetServerAuthCode()
        {
            return signedIn && configuration.requestServerAuthCode ? "4/standin-" + id : null;
        }

        public void SignOut()
        {
            signedIn = false;
            Log("signed out");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            ReportedProgress[achievementID] = progress;
            Log(string.Format("ReportProgress({0}, {1})", achievementID, progress));
            if (callback != null)
                callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            ReportedScores[board] = score;
            Log(string.Format("ReportScore({0}, {1})", score, board));
            if (callback != null)
                callback(true);
        }

        public void ShowAchievementsUI() { Log("ShowAchievementsUI"); }
        public void ShowLeaderboardUI() { Log("ShowLeaderboardUI"); }

        static void Log(string message) { Debug.Log("[Play Games] " + message); }
    }
}
