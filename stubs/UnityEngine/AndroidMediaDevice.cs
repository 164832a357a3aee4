// Stand-in for the Android device behind the Java bridge (UnityEngine.AndroidJavaObject), for the media store:
// the Unity activity and its content resolver, android.net.Uri, the media store's audio table and its cursor,
// answered from the device's music, a folder of WAV files (<persistentDataPath>/Music, filled from
// Assets/DeviceMusic the first time it is read; title and artist from the file's INFO chunk; each file keeps the
// _id it was first given, kept in <persistentDataPath>/Music.ids), and
// android.media.MediaPlayer, which plays a file by advancing its position with the game time (no sound is made).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public partial class AndroidJavaObject
    {
        internal static AndroidJavaObject Make(string className, object state)
        {
            return new AndroidJavaObject(className, false) { State = state };
        }

        // Stand-in only: adds members to a class's handler; what the new handler doesn't answer goes to the one before.
        public static void ExtendClass(string className, JavaHandler handler)
        {
            JavaHandler before;
            if (!handlers.TryGetValue(className, out before))
            {
                handlers[className] = handler;
                return;
            }
            handlers[className] = (self, m, a) =>
            {
                try
                {
                    return handler(self, m, a);
                }
                catch (MissingMemberException)
                {
                    return before(self, m, a);
                }
            };
        }
    }

    public static class AndroidMediaDevice
    {
        public const string AudioUri = "content://media/external/audio/media";
        static readonly string[] columns = { "_data", "_id", "title", "artist", "is_music" };

        public static string MusicFolder { get { return Path.Combine(Application.persistentDataPath, "Music"); } }

        // What the device's speaker plays through android.media.MediaPlayer: the file, or null.
        public static string Playing { get; private set; }

        // Adds the device's answers to the Java bridge (after each Host.Reset, which forgets them); the speaker is silent.
        public static void Install()
        {
            Playing = null;
            AndroidJavaObject.ExtendClass("com.unity3d.player.UnityPlayer", (self, m, a) => Answer(m == "get:currentActivity", () => AndroidJavaObject.Make("android.app.Activity", null)));
            AndroidJavaObject.ExtendClass("android.app.Activity", (self, m, a) => Answer(m == "getContentResolver", () => AndroidJavaObject.Make("android.content.ContentResolver", null)));
            AndroidJavaObject.ExtendClass("android.net.Uri", (self, m, a) => m == "toString" ? self.State : Answer(m == "parse", () => AndroidJavaObject.Make("android.net.Uri", a[0])));
            AndroidJavaObject.ExtendClass("android.provider.MediaStore$Audio$Media", (self, m, a) => Answer(m == "get:EXTERNAL_CONTENT_URI", () => AndroidJavaObject.Make("android.net.Uri", AudioUri)));
            AndroidJavaObject.ExtendClass("android.content.ContentResolver", (self, m, a) => Answer(m == "query", () => Query((string)((AndroidJavaObject)a[0]).State, (string[])a[1], (string)a[2], (string)a[4])));
            AndroidJavaObject.ExtendClass("android.database.Cursor", Cursor);
            AndroidJavaObject.ExtendClass("android.media.MediaPlayer", MediaPlayer);
        }

        static object Answer(bool known, Func<object> answer)
        {
            if (!known)
            {
                throw new MissingMemberException();
            }
            return answer();
        }

        class CursorState
        {
            public string[] Columns;
            public List<string[]> Rows;
            public int Position = -1;
        }

        // The audio table: one row per WAV file, _id its line in Music.ids, where a file new to the table is added (in
        // file-name order), so a file keeps its id as on the device. The uri names the table
        // or one row of it; the selection is "column = value" or null; the order is a column name or null.
        static AndroidJavaObject Query(string uri, string[] projection, string selection, string sortOrder)
        {
            var folder = MusicFolder;
            var seed = Path.Combine(Application.dataPath, "DeviceMusic");
            if (!Directory.Exists(folder) && Directory.Exists(seed))
            {
                Directory.CreateDirectory(folder);
                foreach (var f in Directory.GetFiles(seed, "*.wav"))
                {
                    File.Copy(f, Path.Combine(folder, Path.GetFileName(f)));
                }
            }
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.wav").OrderBy(i => i, StringComparer.Ordinal).ToList() : new List<string>();
            var ids = Path.Combine(Application.persistentDataPath, "Music.ids");
            var known = File.Exists(ids) ? File.ReadAllLines(ids).ToList() : new List<string>();
            var added = files.Select(Path.GetFileName).Where(i => !known.Contains(i)).ToList();
            if (added.Count > 0)
                File.AppendAllLines(ids, added);
            known.AddRange(added);
            var rows = files.Select(f => Row(f, known.IndexOf(Path.GetFileName(f)) + 1)).Where(r => uri == AudioUri || uri == AudioUri + "/" + r[1]).ToList();
            if (selection != null)
            {
                var parts = selection.Split('=');
                var at = Array.IndexOf(columns, parts[0].Trim());
                rows = rows.Where(r => r[at] == parts[1].Trim()).ToList();
            }
            if (sortOrder != null)
            {
                var at = Array.IndexOf(columns, sortOrder.Trim());
                rows = rows.OrderBy(r => r[at], StringComparer.Ordinal).ToList();
            }
            var names = projection ?? columns;
            var state = new CursorState { Columns = names, Rows = rows.Select(r => names.Select(n => r[Array.IndexOf(columns, n)]).ToArray()).ToList() };
            return AndroidJavaObject.Make("android.database.Cursor", state);
        }

        // _data, _id, title, artist and is_music of a file; title and artist from its LIST/INFO chunk (INAM, IART).
        static string[] Row(string path, int id)
        {
            string title = Path.GetFileNameWithoutExtension(path), artist = "<unknown>";
            var bytes = File.ReadAllBytes(path);
            for (var at = 12; at + 8 <= bytes.Length;)
            {
                var chunk = Encoding.ASCII.GetString(bytes, at, 4);
                var size = BitConverter.ToInt32(bytes, at + 4);
                if (chunk == "LIST" && Encoding.ASCII.GetString(bytes, at + 8, 4) == "INFO")
                {
                    for (var i = at + 12; i + 8 <= at + 8 + size;)
                    {
                        var id4 = Encoding.ASCII.GetString(bytes, i, 4);
                        var n = BitConverter.ToInt32(bytes, i + 4);
                        var text = Encoding.UTF8.GetString(bytes, i + 8, n).TrimEnd('\0');
                        if (id4 == "INAM") title = text;
                        if (id4 == "IART") artist = text;
                        i += 8 + n + (n & 1);
                    }
                }
                at += 8 + size + (size & 1);
            }
            return new[] { path, id.ToString(), title, artist, "1" };
        }

        static object Cursor(AndroidJavaObject self, string member, object[] args)
        {
            var c = (CursorState)self.State;
            switch (member)
            {
                case "getColumnIndexOrThrow":
                    var index = Array.IndexOf(c.Columns, (string)args[0]);
                    if (index < 0) throw new ArgumentException("column '" + args[0] + "' does not exist");
                    return index;
                case "moveToFirst": c.Position = 0; return c.Rows.Count > 0;
                case "moveToNext": c.Position++; return c.Position < c.Rows.Count;
                case "getString": return c.Rows[c.Position][(int)args[0]];
                case "getPosition": return c.Position;
                case "getCount": return c.Rows.Count;
                case "close": return null;
            }
            throw new MissingMemberException();
        }

        class PlayerState
        {
            public string Path;
            public float Duration = -1, Start;
            public bool Playing;
        }

        // android.media.MediaPlayer from setDataSource(path) through prepare and start; the position runs with the
        // game time.
        static object MediaPlayer(AndroidJavaObject self, string member, object[] args)
        {
            var p = self.State as PlayerState;
            switch (member)
            {
                case "<init>": self.State = new PlayerState(); return null;
                case "setAudioStreamType": return null;
                case "setDataSource":
                    if (!File.Exists((string)args[0])) throw new IOException("setDataSource failed: " + args[0]);
                    p.Path = (string)args[0];
                    return null;
                case "prepare":
                    var clip = p.Path == null ? null : AudioClip.FromWav(p.Path, File.ReadAllBytes(p.Path));
                    if (clip == null) throw new IOException("prepare failed: " + p.Path);
                    p.Duration = clip.length;
                    return null;
                case "start":
                    if (p.Duration < 0) throw new InvalidOperationException("start called in state " + (p.Path == null ? "Idle" : "Initialized"));
                    p.Playing = true;
                    p.Start = Time.time;
                    Playing = p.Path;
                    return null;
                case "isPlaying": return p.Playing && Time.time - p.Start < p.Duration;
                case "getDuration": return (int)(p.Duration * 1000);
                case "getCurrentPosition": return p.Playing ? (int)(Mathf.Min(Time.time - p.Start, p.Duration) * 1000) : 0;
                case "stop":
                case "reset":
                case "release":
                    if (p.Playing && Playing == p.Path) Playing = null;
                    self.State = member == "stop" ? new PlayerState { Path = p.Path } : new PlayerState();
                    return null;
            }
            throw new MissingMemberException();
        }
    }
}
