using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ServerInteraction;
using Statistics.Utility;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts from an empty world, as a fresh scene would: no objects, empty prefs in a fresh data
/// folder, and the game's server addresses on this machine (nothing listens there unless a test starts the
/// server stand-in). The game's own statics outlive Engine.Reset: they start as a new run of the game starts them.
/// </summary>
public abstract class EngineTestBase : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    protected EngineTestBase()
    {
        Engine.EchoLog = false;
        Engine.Reset();
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        Engine.SetDataPath(DataFolder);
        AppConfig.SERVER_URL = AppConfig.GAME_WEB_PAGE = "http://127.0.0.1:9";
        AppConfig.BUNDLE_URL_PREFIX = AppConfig.SERVER_URL + "/";
        NewRun();
    }

    protected static void NewRun()
    {
        foreach (Type t in new[] { typeof(GameScript), typeof(InputDirector), typeof(SceneManager), typeof(TimeManager), typeof(Tutorial) })
            Engine.SetStatic(t, "<Instance>k__BackingField", null);
        Engine.SetStatic(typeof(AppInitializator), "isInitialited", false);
        Engine.SetStatic(typeof(Server), "sid", null);
        Engine.SetStatic(typeof(Server), "serverConnector", null);
        Engine.SetStatic(typeof(StatManager), "instance", null);
        Engine.SetStatic(typeof(Persistence), "cachedDeviceIdentifier", null);
        Engine.SetStatic(typeof(AppConfig), "CachedBundleId", null);
        Engine.SetStatic(typeof(BookSectionManager), "spreadIndexForSection", new Dictionary<EBookSection, List<int>>());
        Engine.SetStatic(typeof(InappController), "currentPurchase", null);
        foreach (string flag in new[] { "requested", "isPurchaseAvailable" }) Engine.SetStatic(typeof(InappController), flag, false);
        Engine.SetStatic(typeof(ButtonInputManager), "instance", null);
        Engine.SetStatic(typeof(ButtonHitCollector), "buttonsHitThisFrame", new List<ButtonHitCollector>());
        Engine.SetStatic(typeof(ButtonScaledBase), "isEnabled", true);
        Engine.SetStatic(typeof(BookLevelLoader), "isFinished", true);
        Engine.SetStatic(typeof(WindowBase), "active", new List<WindowBase>());
        Engine.SetStatic(typeof(ResetableObject), "objects", new List<ResetableObject>());
        Engine.SetStatic(typeof(ResetableObject), "levelStates", new List<List<KeyValuePair<ResetableObject, ResetableObjectState>>>());
        Engine.SetStatic(typeof(ResetableObject), "changedSinceSave", false);
        Engine.SetStatic(typeof(ResetableObject), "undoneShots", 0);
        Engine.SetStatic(typeof(BallHitReplayGenerator), "replaysRoot", null);
        Engine.SetStatic(typeof(BallHitReplayGenerator), "currentShotReplay", null);
        Engine.SetStatic(typeof(BallHitReplayGenerator), "replays", new List<BallHitReplay>());
        Engine.SetStatic(typeof(BallHitReplayManager), "instance", null);
        Engine.SetStatic(typeof(BallHitReplayManager), "tutorialReelInstance", null);
        Engine.SetStatic(typeof(Tutorial), "registeredActions", new List<ITutorialAction>());
        Tutorial.AnyMessageShown = false;
        FieldInfo pending = typeof(Achievement).GetField("unlockedPending", BindingFlags.Static | BindingFlags.NonPublic);
        Engine.SetStatic(typeof(Achievement), "unlockedPending", Activator.CreateInstance(pending.FieldType));
        Engine.SetStatic(typeof(GameTime), "gameTime", 0f);
        Engine.SetStatic(typeof(GameTime), "<isPaused>k__BackingField", false);
        Engine.SetStatic(typeof(GameTime), "nonPauseTimeScale", 1f);
    }

    public void Dispose() { Engine.Reset(); }

    /// <summary>The host's Boot scene with its persistent managers, as the program starts it.</summary>
    internal static void Boot()
    {
        Scenes.Register();
        Application.LoadLevel("Boot");
        Frames(2);
    }

    internal static void Frames(int count, float deltaTime = 1f / 30f)
    {
        for (int i = 0; i < count; i++) Engine.Step(deltaTime);
    }

    /// <summary>A tap of the mouse at a point of the screen, then the frames given for the game to answer it.</summary>
    internal static void Tap(Vector3 screen, int answerFrames = 2)
    {
        Engine.MouseDown(screen);
        Frames(1);
        Engine.MouseUp(screen);
        Frames(answerFrames);
    }

    /// <summary>Where the camera sees the object on the screen.</summary>
    internal static Vector3 ScreenPoint(Camera camera, GameObject target)
    {
        Vector3 p = camera.WorldToScreenPoint(target.transform.position);
        return new Vector3(p.x, p.y, 0);
    }

    /// <summary>The game-server stand-in on loopback, with the game's server address pointed at it.</summary>
    protected static GameServer StartServer()
    {
        GameServer server = GameServer.Start();
        AppConfig.SERVER_URL = server.BaseUrl;
        return server;
    }

    /// <summary>Frames go on while the answers travel over loopback in real time.</summary>
    protected static void StepUntil(Func<bool> done, float deltaTime = 0.1f)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Engine.Step(deltaTime);
            Thread.Sleep(5);
        }
    }
}
