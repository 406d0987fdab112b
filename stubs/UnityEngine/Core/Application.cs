// Stand-in for Unity's UnityEngine.Time, Application, Screen, Input (+ KeyCode), Debug (to standard output),
// PlayerPrefs (a JSON file in UNITY_DATA_DIR) and the enums and exceptions that go with them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// No smoothing is done: this is the same value as deltaTime, where Unity averages over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            // The frame time is only scaled, not clamped to a maximum as Unity does, so one long
            // frame advances game time by all of it.
            deltaTime = unscaled * timeScale;
            timeValue += deltaTime;
        }

        internal static void Reset()
        {
            timeValue = 0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        English = 10, Korean = 23
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        // UNITY_PLATFORM: Android (default) | IPhonePlayer | WindowsEditor | any RuntimePlatform name
        public static RuntimePlatform platform
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out RuntimePlatform p) ? p : RuntimePlatform.Android;
            }
        }

        public static bool isEditor
        {
            get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version
        {
            // A fixed string; Unity returns the version set in the player settings.
            get { return "1.0.0-release.1+30"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // UNITY_LANGUAGE may name another SystemLanguage; the game's market language otherwise
        public static SystemLanguage systemLanguage
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("UNITY_LANGUAGE");
                return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out SystemLanguage l) ? l : SystemLanguage.Korean;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_DATA_DIR") is string d && d.Length > 0 ? d : "playerdata");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Quit only raises the host's QuitRequested flag and returns; Unity stops the player
            // (and does nothing in the editor).
            UnityHost.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get { return 420f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size takes effect at once and fullscreen is ignored; Unity applies a
            // resolution change later.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    // Keys come from the host's `key NAME` command: GetKeyDown is true for exactly the next frame
    public static class Input
    {
        private static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        internal static void Press(KeyCode key)
        {
            queued.Add(key);
        }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(queued);
            queued.Clear();
        }

        internal static void Reset()
        {
            queued.Clear();
            down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        private static readonly object gate = new object();

        private static void Write(string prefix, object message)
        {
            lock (gate)
            {
                Console.Out.WriteLine(prefix + (message ?? "Null"));
                Console.Out.Flush();
            }
        }

        internal static void Write(string text) { Write("", text); }
        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    // Kept in <UNITY_DATA_DIR>/PlayerPrefs.json; written by Save() and when the application quits
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? new Dictionary<string, JsonElement>()
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        internal static void SaveIfLoaded()
        {
            if (values != null)
            {
                Save();
            }
        }

        // A fresh start of the program reads the file again
        internal static void Reload()
        {
            values = null;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
