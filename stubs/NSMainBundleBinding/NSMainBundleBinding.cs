// Stand-in for the native main-bundle binding: the installed edition's bundle identifier and version. This
// build is the free Android edition; only a test's own call may answer another.
using UnityEngine;

public static class NSMainBundleBinding
{
    const string FreeEdition = "com.eggpunchandroid.eggpunch2";
    const string Version = "1.0";

    static string bundleIdentifier = FreeEdition;
    static string bundleVersion = Version;

    static NSMainBundleBinding()
    {
        Engine.ResetHooks.Add(() =>
        {
            bundleIdentifier = FreeEdition;
            bundleVersion = Version;
        });
    }

    public static string getBundleIdentifier()
    {
        return bundleIdentifier;
    }

    public static string getBundleVersion()
    {
        return bundleVersion;
    }

    // Test-only: answer another edition or version until Engine.Reset(). The game keeps the identifier once
    // read (AppConfig.GET_BUNDLE_ID), so set it before the game first asks.
    public static void TestSetBundle(string identifier, string version)
    {
        bundleIdentifier = identifier;
        bundleVersion = version;
    }
}
