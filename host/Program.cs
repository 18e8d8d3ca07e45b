// The start: plays the engine's part and no more. It sets the data folder and the server addresses (the
// game-server stand-in on loopback), registers the scene builders, loads the first scene (the expansion data check,
// which loads "Boot"), runs the frame loop, loads the scenes the game asks for, and prints the log and what the server received.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
    const float Frame = 1f / 30f;

    static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 15f;
        Engine.SetDataPath(Path.Combine(AppContext.BaseDirectory, "data"));
        Engine.SetScreen(1280, 720);
        string files = Path.Combine(AppContext.BaseDirectory, "server-files");
        Directory.CreateDirectory(files);
        using (GameServer server = GameServer.Start(files))
        {
            AppConfig.SERVER_URL = AppConfig.GAME_WEB_PAGE = server.BaseUrl;
            AppConfig.BUNDLE_URL_PREFIX = server.BaseUrl + "/";
            Scenes.Register();
            Application.LoadLevel(Scenes.FirstScene);
            // The game's first scene checks the expansion data, then loads "Boot".
            for (int i = 0; i < 100 && SceneManager.Instance == null; i++) Engine.Step(Frame);
            // The boot scene's own part: once the managers are up, on to the book menu.
            SceneManager.Instance.LoadMainMenuAsync();
            Engine.Run(seconds, Frame);
            Engine.Pause(true);
            Engine.Pause(false);
            Engine.Quit();
            Console.WriteLine("host: ran " + Time.frameCount + " frames, " + Time.time.ToString("F1", CultureInfo.InvariantCulture)
                + " s of game time; scene '" + Application.loadedLevelName + "'");
            foreach (GameServer.Request request in server.Received)
                Console.WriteLine("host: the server received " + request.Method + " " + request.Body);
        }
        return 0;
    }
}
