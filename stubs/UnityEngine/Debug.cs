// Stand-in for the Unity engine (Debug): prints to the console, keeps the line in Engine.Log and hands it to
// the log callbacks the game registered.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        Debug() { }

        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string line = type == LogType.Log ? text : "[" + type + "] " + text;
            lock (Engine.Log) Engine.Log.Add(line);
            if (Engine.EchoLog) Console.WriteLine(type == LogType.Exception ? line + "\n" + stackTrace : line);
            foreach (Application.LogCallback callback in Application.logCallbacks.ToArray()) callback(text, stackTrace, type);
        }
    }
}
