using System.IO;
using UnityEngine;

namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// Texts the SDK keeps on the device between runs, in one folder under the persistent data path.
    /// </summary>
    public class TextCache
    {
        static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "FASTextCache"); }
        }

        public static void Clear()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }
}
