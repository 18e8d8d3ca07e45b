// Stand-in for the Unity engine (Application): a desktop player on this machine; levels load through the
// scene builders registered with Engine; the data folder is the one the host or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        internal static string dataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");
        internal static string levelName = "";
        internal static readonly List<LogCallback> logCallbacks = new List<LogCallback>();

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Always reports LinuxPlayer in this stub, whereas Unity reports the platform the game is
        /// actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always false in this stub, whereas Unity gives true for a build that has not been
        /// altered since it was built.
        /// </summary>
        public static bool genuine { get { return false; } }
        public static string persistentDataPath { get { return dataFolder; } }
        public static SystemLanguage systemLanguage { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get { return levelName; } }
        public static bool isLoadingLevel { get { return Engine.LoadingLevel; } }

        public static void LoadLevel(string name) { Engine.RequestLevel(name, false); }
        public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestLevel(levelName, false); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLevel(name, true); }

        /// <summary>
        /// Only writes the URL to the log in this stub, whereas Unity opens it in the system's
        /// default browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Engine.Quit(); }

        public static void RegisterLogCallbackThreaded(LogCallback handler)
        {
            logCallbacks.Clear();
            if (handler != null) logCallbacks.Add(handler);
        }

        internal static void Clear()
        {
            levelName = "";
            logCallbacks.Clear();
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }

        static Application() { Clear(); }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum SystemLanguage { English = 10, Russian = 30 }
}
