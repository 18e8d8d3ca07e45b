using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Settings kept in a file of their own in the data folder, one "key=value" line each, rather than
/// in PlayerPrefs. The file is read on first use; changes reach it on Flush.
/// </summary>
public static class FilePrefs {
    static Dictionary<string, string> values;

    static string FilePath {
        get {
            return Application.persistentDataPath + "/FilePrefs.txt";
        }
    }

    static Dictionary<string, string> Values {
        get {
            if(values == null) {
                values = new Dictionary<string, string>();
                if(File.Exists(FilePath)) {
                    foreach(string line in File.ReadAllLines(FilePath)) {
                        int eq = line.IndexOf('=');
                        if(eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                }
            }
            return values;
        }
    }

    public static bool HasKey(string key) {
        return Values.ContainsKey(key);
    }

    /// <summary>
    /// The default when the key is missing or does not hold a whole number.
    /// </summary>
    public static int GetInt(string key, int defaultValue) {
        string s;
        int v;
        if(Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
        return defaultValue;
    }

    public static float GetFloat(string key, float defaultValue) {
        string s;
        float v;
        if(Values.TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
        return defaultValue;
    }

    public static void SetInt(string key, int value) {
        Values[key] = value.ToString(CultureInfo.InvariantCulture);
    }

    public static void SetFloat(string key, float value) {
        Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Writes every value to the file.
    /// </summary>
    public static void Flush() {
        List<string> lines = new List<string>();
        foreach(KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "=" + kv.Value);
        File.WriteAllLines(FilePath, lines.ToArray());
    }
}
