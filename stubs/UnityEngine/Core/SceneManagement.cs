// Stand-in for Unity's UnityEngine.SceneManagement: scenes are the build actions registered with
// UnityHost.RegisterScene; LoadScene rebuilds at the end of the frame, keeping DontDestroyOnLoad objects.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get { return UnityHost.scenes.Keys.ToList().IndexOf(name); } }
    }

    public static class SceneManager
    {
        internal static string activeName = string.Empty;

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeName };
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!UnityHost.scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.pendingScene = sceneName;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= UnityHost.scenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
                return;
            }
            LoadScene(UnityHost.scenes.Keys.ElementAt(sceneBuildIndex));
        }
    }
}
