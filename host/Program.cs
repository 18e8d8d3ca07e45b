// The start: plays the engine's part and no more. It sets the data folder, registers the scene builders,
// builds the first scene, runs the frame loop and prints the log.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    const float Frame = 1f / 30f;

    static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 10f;
        Engine.SetDataPath(Path.Combine(AppContext.BaseDirectory, "data"));
        Engine.SetScreen(1280, 720);
        Engine.RegisterScene("Boot", BuildBoot);
        Application.LoadLevel("Boot");
        Engine.Run(seconds, Frame);
        Engine.Quit();
        Console.WriteLine("host: ran " + Time.frameCount + " frames, " + Time.time.ToString("F1") + " s of game time; scene '" + Application.loadedLevelName + "'");
        return 0;
    }

    /// <summary>The first scene: the camera and the input director that every later scene keeps.</summary>
    static void BuildBoot()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        new GameObject("InputDirector", typeof(InputDirector));
    }
}
