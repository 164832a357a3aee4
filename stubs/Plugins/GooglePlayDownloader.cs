// Stand-in for the Google Play OBB Downloader plug-in: the app's expansion file lives in a folder of the
// device's state; the Play Store delivers it with the install (when that folder does not exist yet) unless the
// host says otherwise, and FetchOBB "downloads" it by writing it there. A file deleted later stays missing.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    /// <summary>Whether the store delivered the expansion file with the install (the host may clear it).</summary>
    public static bool DeliveredWithInstall = true;

    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath()
    {
        var path = Path.Combine(Application.persistentDataPath, "Android", "obb");
        if (DeliveredWithInstall && !Directory.Exists(path))
            Write(path);
        return path;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
            return null;
        var main = MainPath(expansionFilePath);
        return File.Exists(main) ? main : null;
    }

    public static void FetchOBB()
    {
        Write(GetExpansionFilePath());
    }

    static string MainPath(string expansionFilePath)
    {
        return Path.Combine(expansionFilePath, "main.obb");
    }

    static void Write(string expansionFilePath)
    {
        Directory.CreateDirectory(expansionFilePath);
        if (!File.Exists(MainPath(expansionFilePath)))
            File.WriteAllBytes(MainPath(expansionFilePath), new byte[0]);
    }
}
