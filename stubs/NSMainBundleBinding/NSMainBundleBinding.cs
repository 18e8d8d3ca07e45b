// Stand-in for the native main-bundle binding: the installed edition's bundle identifier and version. This
// build is the free Android edition (a test sets another edition on the game's side, AppConfig's cached id).
public static class NSMainBundleBinding
{
    public static string getBundleIdentifier()
    {
        return "com.eggpunchandroid.eggpunch2";
    }

    public static string getBundleVersion()
    {
        return "1.0";
    }
}
