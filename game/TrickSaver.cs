/// <summary>
/// Thin wrapper over FilePrefs for trick settings. Each read returns the stored value, or the
/// supplied default when the key is absent. Each write calls FilePrefs.Flush right after setting
/// its value.
/// </summary>
public static class TrickSaver {
    public static bool HasKey(string key) {
        return FilePrefs.HasKey(key);
    }

    public static void Read(string key, ref int value) {
        value = FilePrefs.GetInt(key, value);
    }

    public static void Read(string key, ref float value) {
        value = FilePrefs.GetFloat(key, value);
    }

    public static int Read(string key, int defaultValue) {
        return FilePrefs.GetInt(key, defaultValue);
    }

    public static void Write(string key, float value) {
        FilePrefs.SetFloat(key, value);
        FilePrefs.Flush();
    }

    public static void Write(string key, int value) {
        FilePrefs.SetInt(key, value);
        FilePrefs.Flush();
    }
}
