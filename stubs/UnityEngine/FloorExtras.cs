// Stand-in for the Android device behind the Java bridge (UnityEngine.AndroidJavaObject), for the gallery: the media
// store's images table (ContentValues, insert, openOutputStream over java.io.OutputStream), java.util.Date and
// java.lang.Long, and the share intent (android.content.Intent, createChooser, Activity.startActivity). An inserted
// image is a file of the gallery folder (<persistentDataPath>/Gallery) named by its display name; the chooser started
// last is kept in Shared, as the device's screen would show it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class AndroidGalleryDevice
    {
        public const string ImagesUri = "content://media/external/images/media";

        public static string GalleryFolder { get { return Path.Combine(Application.persistentDataPath, "Gallery"); } }

        // The chooser on screen: its caption, and the intent's type and stream; null until one is started.
        public static Dictionary<string, object> Shared { get; private set; }

        static readonly List<string> images = new List<string>();

        // Adds the gallery's answers to the Java bridge (after each Host.Reset, which forgets them).
        public static void Install()
        {
            Shared = null;
            images.Clear();
            AndroidJavaObject.ExtendClass("com.unity3d.player.UnityPlayer", (self, m, a) => Answer(m == "get:currentActivity", () => AndroidJavaObject.Make("android.app.Activity", null)));
            AndroidJavaObject.ExtendClass("android.app.Activity", (self, m, a) => m == "getContentResolver" ? AndroidJavaObject.Make("android.content.ContentResolver", null) : Answer(m == "startActivity", () => Shared = (Dictionary<string, object>)((AndroidJavaObject)a[0]).State));
            AndroidJavaObject.ExtendClass("android.net.Uri", (self, m, a) => Answer(m == "toString", () => self.State));
            AndroidJavaObject.ExtendClass("android.provider.MediaStore$Images$Media", (self, m, a) => Answer(m == "get:EXTERNAL_CONTENT_URI", () => AndroidJavaObject.Make("android.net.Uri", ImagesUri)));
            AndroidJavaObject.ExtendClass("android.content.ContentValues", (self, m, a) => m == "<init>" ? self.State = new Dictionary<string, object>() : Answer(m == "put", () => ((Dictionary<string, object>)self.State)[(string)a[0]] = a[1] is AndroidJavaObject o ? o.State : a[1]));
            AndroidJavaObject.ExtendClass("java.util.Date", (self, m, a) => m == "<init>" ? self.State = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : Answer(m == "getTime", () => self.State));
            AndroidJavaObject.ExtendClass("java.lang.Long", (self, m, a) => Answer(m == "<init>", () => self.State = a[0]));
            AndroidJavaObject.ExtendClass("android.content.ContentResolver", Resolver);
            AndroidJavaObject.ExtendClass("java.io.OutputStream", (self, m, a) => m == "close" ? null : Answer(m == "write", () => { File.AppendAllBytes((string)self.State, (byte[])a[0]); return null; }));
            AndroidJavaObject.ExtendClass("android.content.Intent", Intent);
        }

        static object Answer(bool known, Func<object> answer)
        {
            if (!known)
            {
                throw new MissingMemberException();
            }
            return answer();
        }

        // insert makes a row of the images table (content://media/external/images/media/<n>) for the display name;
        // openOutputStream on that row writes the gallery file.
        static object Resolver(AndroidJavaObject self, string member, object[] args)
        {
            var uri = args.Length > 0 ? args[0] as AndroidJavaObject : null;
            if (member == "insert" && uri != null && (string)uri.State == ImagesUri)
            {
                var values = (Dictionary<string, object>)((AndroidJavaObject)args[1]).State;
                images.Add(Path.Combine(GalleryFolder, Path.GetFileName((string)values["_display_name"])));
                return AndroidJavaObject.Make("android.net.Uri", ImagesUri + "/" + images.Count);
            }
            if (member == "openOutputStream" && uri != null && ((string)uri.State).StartsWith(ImagesUri + "/"))
            {
                var path = images[int.Parse(((string)uri.State).Substring(ImagesUri.Length + 1)) - 1];
                Directory.CreateDirectory(GalleryFolder);
                File.WriteAllBytes(path, new byte[0]);
                return AndroidJavaObject.Make("java.io.OutputStream", path);
            }
            throw new MissingMemberException();
        }

        static object Intent(AndroidJavaObject self, string member, object[] args)
        {
            var intent = self == null ? null : (Dictionary<string, object>)self.State;
            switch (member)
            {
                case "<init>": self.State = new Dictionary<string, object> { { "action", args[0] } }; return null;
                case "setType": intent["type"] = args[0]; return self;
                case "putExtra": intent[(string)args[0]] = args[1] is AndroidJavaObject o ? o.State : args[1]; return self;
                case "createChooser":
                    var chooser = new Dictionary<string, object>((Dictionary<string, object>)((AndroidJavaObject)args[0]).State) { { "chooser", args[1] } };
                    return AndroidJavaObject.Make("android.content.Intent", chooser);
            }
            throw new MissingMemberException();
        }
    }
}
