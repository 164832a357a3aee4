// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset, WWW): assets from <dataPath>/Resources (or the ones the
// host registered), and WWW over local files; there is no network, so http(s) addresses answer an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        byte[] m_Bytes;
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
        public byte[] bytes => (byte[])m_Bytes.Clone();
        public string text => WWW.Decode(m_Bytes);
        public override string ToString() => text;
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Register(string path, Object asset) => registered[path] = asset;
        internal static void Reset() { registered.Clear(); loaded.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // The asset at that path (no extension) of that type, or null; the same object on each call, as in Unity.
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var asset)) return type.IsInstanceOfType(asset) ? asset : null;
            string key = path + ":" + type.FullName;
            if (loaded.TryGetValue(key, out asset) && asset) return asset;
            var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            foreach (var file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) != name || file.EndsWith(".meta")) continue;
                asset = FromFile(name, file, type);
                if (asset != null) return loaded[key] = asset;
            }
            return null;
        }

        static Object FromFile(string name, string file, Type type)
        {
            var bytes = File.ReadAllBytes(file);
            var ext = Path.GetExtension(file).ToLowerInvariant();
            // Every file that is not a font becomes a TextAsset, so a request for a Texture2D or
            // an AudioClip always gives null here, unlike Unity, which loads those assets as their
            // imported types.
            Object o = type != typeof(TextAsset) && (ext == ".ttf" || ext == ".otf") ? new Font { name = name } : new TextAsset(name, bytes);
            return type.IsInstanceOfType(o) ? o : null;
        }
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] m_Bytes;
        AudioClip m_Clip;

        // Reads at once: file://path, and jar:file://<dataPath>!/assets/x (the Android package) from <dataPath>/StreamingAssets/x.
        public WWW(string url)
        {
            this.url = url;
            string jar = "jar:file://" + Application.dataPath + "!/assets/";
            string file = url.StartsWith(jar) ? Path.Combine(Application.dataPath, "StreamingAssets", url.Substring(jar.Length))
                : url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring("file://".Length)) : null;
            if (file == null) error = url.Contains("://") ? "Cannot connect to destination host" : "<url> malformed";
            else if (!File.Exists(file)) error = "Couldn't open file " + file;
            else m_Bytes = File.ReadAllBytes(file);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8);

        public string url { get; }
        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public byte[] bytes => m_Bytes ?? new byte[0];
        public string text => Decode(bytes);
        public AudioClip audioClip => m_Clip ?? (m_Clip = m_Bytes == null ? null : AudioClip.FromWav(Path.GetFileNameWithoutExtension(url), m_Bytes));
        public void Dispose() { }

        internal static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }
}
