// Stand-in for the Google Play OBB Downloader plug-in (GooglePlayDownloader): the Play Store is not rebuilt. The
// device's external storage is <persistentDataPath>/sdcard; the app's expansion folder is Android/obb/<bundle id>
// in it, and FetchOBB "downloads" the main expansion file there: a zip of the app's StreamingAssets, which is
// what the split application binary holds.
using System.IO;
using System.IO.Compression;
using UnityEngine;

public static class GooglePlayDownloader
{
    // Host setting: whether the device's external storage is mounted.
    public static bool ExternalStorageAvailable = true;

    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath()
    {
        if (!ExternalStorageAvailable)
        {
            return null;
        }
        return Path.Combine(Application.persistentDataPath, "sdcard", "Android", "obb", Application.bundleIdentifier);
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
        {
            return null;
        }
        var main = MainPath(expansionFilePath);
        return File.Exists(main) ? main : null;
    }

    static string MainPath(string expansionFilePath)
    {
        return Path.Combine(expansionFilePath, "main.1." + Application.bundleIdentifier + ".obb");
    }

    public static void FetchOBB()
    {
        var folder = GetExpansionFilePath();
        if (folder == null)
        {
            return;
        }
        Directory.CreateDirectory(folder);
        var source = Path.Combine(Application.dataPath, "StreamingAssets");
        using (var zip = ZipFile.Open(MainPath(folder) + ".part", ZipArchiveMode.Create))
        {
            if (Directory.Exists(source))
            {
                foreach (var f in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    zip.CreateEntryFromFile(f, Path.Combine("assets", Path.GetRelativePath(source, f)).Replace('\\', '/'));
                }
            }
        }
        File.Move(MainPath(folder) + ".part", MainPath(folder), true);
    }
}
