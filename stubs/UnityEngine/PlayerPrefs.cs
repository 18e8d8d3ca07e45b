// Stand-in for the Unity engine (PlayerPrefs): kept in memory, written on Save and at quit to a file in the data
// folder and read back from there when the host sets the folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void Save()
        {
            Dictionary<string, string[]> file = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                file[pair.Key] = new[] { kind, string.Format(CultureInfo.InvariantCulture, "{0}", pair.Value) };
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            // Unity keeps these values in a platform store such as the Windows registry or a macOS
            // plist, but here each value is written to one JSON file as a kind tag and its
            // invariant-culture text.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
        }

        internal static void LoadFile()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (KeyValuePair<string, string[]> pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
            {
                string kind = pair.Value[0], text = pair.Value[1];
                if (kind == "int") values[pair.Key] = int.Parse(text, CultureInfo.InvariantCulture);
                else if (kind == "float") values[pair.Key] = float.Parse(text, CultureInfo.InvariantCulture);
                else values[pair.Key] = text;
            }
        }
    }
}
