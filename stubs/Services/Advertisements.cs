// Stand-in for the Unity Ads package (UnityEngine.Advertisements): ready once initialized with a game id;
// a shown ad ends at once with ShowResult.Finished (Failed when not ready).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = !string.IsNullOrEmpty(gameId);
            Debug.Log("[Ads] Initialize " + gameId);
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log(string.Format("[Ads] Show {0}: {1}", placementId, result));
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }
}
