// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms: Social forwards to Social.Active
// (PlayGamesPlatform.Activate sets it). With no active platform every call is logged and answers false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        /// <summary>
        /// Only Authenticate is declared; Unity's ILocalUser also has authenticated and friends,
        /// and the IUserProfile members.
        /// </summary>
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new NoPlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

        // 플랫폼이 없을 때: 모든 호출은 실패로 응답한다.
        class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public void Authenticate(Action<bool> callback) { Fail("Authenticate", callback); }
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Fail("ReportProgress", callback); }
            public void ReportScore(long score, string board, Action<bool> callback) { Fail("ReportScore", callback); }
            public void ShowAchievementsUI() { Fail("ShowAchievementsUI", null); }
            public void ShowLeaderboardUI() { Fail("ShowLeaderboardUI", null); }

            static void Fail(string call, Action<bool> callback)
            {
                Debug.Log("Social." + call + ": no social platform is active");
                if (callback != null)
                    callback(false);
            }
        }
    }
}
