// Stand-in for Google Play's expansion-file (OBB) downloader plug-in. Off Android the game's data are not split
// into expansion files: they are all in place, so there is nothing to fetch and the main "expansion" is the
// data folder itself.
using UnityEngine;

public static class GooglePlayDownloader
{
    public static void init(string publicKey)
    {
    }

    public static string GetExpansionFilePath()
    {
        return Application.persistentDataPath;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return expansionFilePath;
    }

    public static void FetchOBB()
    {
    }
}
