using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the README's start command does, on a device folder of its own, and drives it with the host's commands.
/// </summary>
public static class Boot
{
    public static string NewDevice()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// Builds the game scene and runs frames until the main screen shows (or the time is up).
    /// Without tutorial the scene's GameManager "turnOffTutorial" setting is on, as a designer sets it in the inspector.
    public static void Start(string device = null, string platform = "Android", bool tutorial = false, float seconds = 30f)
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_DIR", device ?? NewDevice());
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
        // every start is a new process on a device: the billing, ads and sign-in of the last start are gone
        typeof(InAppPurchaser).GetField("storeController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(UnityEngine.Advertisements.Advertisement).GetProperty("isInitialized").SetValue(null, false);
        Firebase.Auth.FirebaseAuth.DefaultInstance.SignOut();
        UnityHost.Load(GameScene.Build);
        GenericSingleton<GameManager>.instance.turnOffTutorial = !tutorial;
        // Firebase sets itself up on a worker thread after its dependency check; on a device that is done long before sign-in
        UnityHost.Step(1);
        FieldInfo bucket = typeof(FirebaseHelper).GetField("storageBucketName", BindingFlags.Instance | BindingFlags.NonPublic);
        SpinWait.SpinUntil(() => bucket.GetValue(GenericSingleton<FirebaseHelper>.instance) != null, 5000);
        for (float t = 0; t < seconds && !UnityHost.QuitRequested && !GenericSingleton<GameManager>.instance.gameMainFlag; t += 0.5f)
        {
            UnityHost.Advance(0.5f);
        }
        UnityHost.Advance(0.5f);
    }

    /// What the game logs (its standard output) while the action runs.
    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    public static string Do(string command)
    {
        return UnityHost.Execute(command);
    }

    public static UserData User
    {
        get { return GenericSingleton<GameManager>.instance.userData; }
    }
}
