using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Every test starts from an empty world, as a fresh scene would: no objects, empty prefs in a fresh data
/// folder, and the game's server addresses on this machine (nothing listens there unless a test starts the
/// server stand-in).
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
        // A boot leaves the game's play time in a static of GameTime; a new run of the game starts without it.
        Engine.SetStatic(typeof(GameTime), "gameTime", 0f);
    }

    public void Dispose() { Engine.Reset(); }

    protected static void Frames(int count, float deltaTime = 1f / 30f)
    {
        for (int i = 0; i < count; i++) Engine.Step(deltaTime);
    }
}
