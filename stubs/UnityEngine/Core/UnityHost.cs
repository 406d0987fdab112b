// Stand-in for the Unity player itself: loads a scene built in code, runs the frame loop (real time at
// Application.targetFrameRate, or simulated for tests) and takes typed commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class UnityHost
    {
        private static bool paused, quitSent;

        public static bool QuitRequested { get; internal set; }

        // A fresh start: every object goes (no callbacks), time and input restart, then the scene builds with
        // Awake/OnEnable deferred until buildScene returns
        public static void Load(Action buildScene)
        {
            // Objects go without OnDisable or OnDestroy here, unlike a single-mode scene load in
            // Unity, which runs those callbacks on each object it removes (objects marked
            // DontDestroyOnLoad aside).
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            QuitRequested = paused = quitSent = false;
            Engine.Build(buildScene);
        }

        private static float FrameTime
        {
            // A targetFrameRate of zero or less gives 60 frames per second here. In Unity the
            // default of -1 means the platform's own rate, which on desktop is as fast as the
            // machine can render.
            get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60); }
        }

        public static void Advance(float seconds)
        {
            for (double elapsed = 0; elapsed + 1e-6 < seconds && !QuitRequested;)
            {
                float dt = FrameTime;
                RunFrame(dt);
                elapsed += dt;
            }
            EndIfQuit();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                RunFrame(FrameTime);
            }
            EndIfQuit();
        }

        // While paused (the application in the background) no frame runs
        private static void RunFrame(float dt)
        {
            if (!paused)
            {
                Engine.Frame(dt);
            }
        }

        private static void EndIfQuit()
        {
            if (QuitRequested && !quitSent)
            {
                quitSent = true;
                Engine.Broadcast("OnApplicationQuit");
                PlayerPrefs.SaveIfLoaded();
            }
        }

        public static string Execute(string command)
        {
            string output;
            try
            {
                output = Command(command.Trim());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                output = string.Empty;
            }
            Engine.ProcessDestroys(true);
            EndIfQuit();
            return output;
        }

        private static string Command(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            string rest = line.Substring(words[0].Length).Trim();
            string middle = string.Join(" ", words.Skip(1).Take(Math.Max(0, words.Length - (words[0] == "drag" ? 3 : 2))));
            GameObject go;
            switch (words[0])
            {
                case "click":
                    go = Lookup(rest);
                    return go == null ? "No object at " + rest : UiCommands.Click(go);
                case "drag":
                    if (words.Length < 4 || !float.TryParse(words[words.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                        || !float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                    {
                        return "Usage: drag PATH X Y";
                    }
                    go = Lookup(middle);
                    return go == null ? "No object at " + middle : UiCommands.Drag(go, x, y);
                case "set":
                    if (words.Length < 3)
                    {
                        return "Usage: set PATH VALUE";
                    }
                    go = Lookup(middle);
                    return go == null ? "No object at " + middle : UiCommands.Set(go, words[words.Length - 1]);
                case "key":
                    if (!Enum.TryParse(rest, true, out KeyCode key) || rest.Length == 0 || char.IsDigit(rest[0]))
                    {
                        return "Unknown key " + rest;
                    }
                    Input.Press(key);
                    return string.Empty;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        return "Usage: wait SECONDS";
                    }
                    Advance(seconds);
                    return string.Empty;
                case "pause":
                    Engine.Broadcast("OnApplicationPause", true);
                    paused = true;
                    return string.Empty;
                case "resume":
                    paused = false;
                    Engine.Broadcast("OnApplicationPause", false);
                    return string.Empty;
                case "show":
                    return Show(rest);
                case "quit":
                    QuitRequested = true;
                    return string.Empty;
                default:
                    return "Unknown command " + words[0] + " (click PATH | drag PATH X Y | set PATH VALUE | key NAME | wait SECONDS | pause | resume | show [PATH] | quit)";
            }
        }

        // First segment: a root object's name (active or not); the rest through Transform.Find
        private static GameObject Lookup(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject root = Engine.roots.FirstOrDefault(g => g.name == parts[0]);
            if (root == null || parts.Length == 1)
            {
                return root;
            }
            Transform t = root.transform.Find(parts[1]);
            return t != null ? t.gameObject : null;
        }

        private static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        private static string Show(string path)
        {
            var sb = new StringBuilder();
            if (path.Length > 0)
            {
                GameObject go = Lookup(path);
                if (go == null)
                {
                    return "No object at " + path;
                }
                if (!go.activeInHierarchy)
                {
                    return path + " (inactive)";
                }
                Show(go, 0, sb);
            }
            else
            {
                foreach (GameObject root in Engine.roots.ToList())
                {
                    if (root.activeSelf)
                    {
                        Show(root, 0, sb);
                    }
                }
            }
            return sb.ToString().TrimEnd('\n');
        }

        private static void Show(GameObject go, int depth, StringBuilder sb)
        {
            string description = UiCommands.Describe(go);
            sb.Append(' ', depth * 2).Append(PathOf(go));
            if (!string.IsNullOrEmpty(description))
            {
                sb.Append(' ').Append(description);
            }
            sb.Append('\n');
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Show(child.gameObject, depth + 1, sb);
                }
            }
        }

        // Interactive: real-time frames; stdin lines run between frames; `wait S` holds the next commands for S seconds
        public static int Run(Action buildScene)
        {
            Load(buildScene);
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null)
                {
                    lines.Add(l);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0, waitUntil = 0;
            while (!QuitRequested)
            {
                while (!QuitRequested && clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out string line))
                {
                    line = line.Trim();
                    if (line.StartsWith("wait ") && float.TryParse(line.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out float s))
                    {
                        waitUntil = clock.Elapsed.TotalSeconds + s;
                    }
                    else if (line.Length > 0 && !line.StartsWith("#"))
                    {
                        string output = Execute(line);
                        if (output.Length > 0)
                        {
                            Debug.Write(output);
                        }
                    }
                }
                if (!QuitRequested && lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    QuitRequested = true;
                }
                if (QuitRequested)
                {
                    break;
                }
                double now = clock.Elapsed.TotalSeconds;
                RunFrame((float)Math.Min(now - last, 1.0 / 3.0));
                last = now;
                int sleep = (int)((last + FrameTime - clock.Elapsed.TotalSeconds) * 1000);
                if (sleep > 0)
                {
                    Thread.Sleep(sleep);
                }
            }
            EndIfQuit();
            return 0;
        }
    }
}
