// Stand-in for the Unity engine (UnityEngine.Application, Debug, PlayerPrefs): the app's platform, folders and levels,
// the log (to Host.Log, standard output by default) and the preferences (a file under persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingLevel;
        static AsyncOperation pendingOperation;

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        /// <summary>
        /// Always true, unlike Unity, where it is false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor;
        public static string dataPath { get; internal set; } = Path.GetFullPath("Assets");
        public static string persistentDataPath { get; internal set; } = Path.GetFullPath("State");
        public static string streamingAssetsPath => platform == RuntimePlatform.Android ? "jar:file://" + dataPath + "!/assets" : dataPath + "/StreamingAssets";
        // The web player's page address: empty on the other platforms.
        public static string absoluteURL => "";
        public static string version { get; internal set; } = "1.0";
        public static string unityVersion => "5.3.4f1";
        public static SystemLanguage systemLanguage { get; internal set; } = Language(CultureInfo.CurrentUICulture);
        /// <summary>
        /// Stays at the local network unless the host changes it, while Unity reports the device's
        /// actual connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName { get; private set; } = "";
        public static bool isLoadingLevel => pendingLevel != null;

        static SystemLanguage Language(CultureInfo c)
        {
            while (!c.Parent.Equals(CultureInfo.InvariantCulture) && !c.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
            // A language with no member of that name gives English here, where Unity gives
            // Unknown.
            return Enum.TryParse(c.EnglishName, out SystemLanguage l) ? l : SystemLanguage.English;
        }

        // The level loads at the start of the next frame: the scene's objects are destroyed (not those kept by
        // DontDestroyOnLoad) and the builder the host registered under that name makes the new ones, which get their
        // Awake and OnEnable once the builder has set them all up.
        public static void LoadLevel(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLevel = name;
        }

        public static void Quit() => PlayerLoop.Quit();

        // Null when the level is unknown.
        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            return pendingLevel == name && scenes.ContainsKey(name) ? pendingOperation = new AsyncOperation() : null;
        }

        internal static void LoadPending()
        {
            if (pendingLevel == null) return;
            var name = pendingLevel;
            pendingLevel = null;
            foreach (var root in PlayerLoop.Roots()) if (!root.dontDestroyOnLoad) PlayerLoop.DestroyNow(root);
            loadedLevelName = name;
            PlayerLoop.loading = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                PlayerLoop.loading = false;
            }
            foreach (var root in PlayerLoop.Roots()) PlayerLoop.RefreshActivation(root);
            if (pendingOperation != null) pendingOperation.m_Done = true;
            pendingOperation = null;
        }

        internal static void Reset(string data, string persistent)
        {
            scenes.Clear();
            pendingLevel = null;
            pendingOperation = null;
            loadedLevelName = "";
            platform = RuntimePlatform.Android;
            dataPath = Path.GetFullPath(data);
            persistentDataPath = Path.GetFullPath(persistent);
            Directory.CreateDirectory(persistentDataPath);
        }
    }

    public static partial class Debug
    {
        // The shipped app is a release build.
        public static bool isDebugBuild => false;
        /// <summary>
        /// Unity keeps the log type apart from the message, but here the type is only a prefix on
        /// the written line.
        /// </summary>
        static void Write(string prefix, object message) => Host.Log.WriteLine(prefix + (message ?? "Null"));
        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        // Nothing is drawn, and there is no debugger to break into.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DebugBreak() { }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json, written on each change.
    public static partial class PlayerPrefs
    {
        static Dictionary<string, string[]> prefs = new Dictionary<string, string[]>();
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            prefs = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string[]>();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs));
        }

        /// <summary>
        /// Unity keeps changes in memory until Save is called or the app quits, but here every Set
        /// writes the file at once.
        /// </summary>
        static void Set(string key, string type, string value) { prefs[key] = new[] { type, value }; Save(); }
        static string Get(string key, string type) => prefs.TryGetValue(key, out var v) && v[0] == type ? v[1] : null;
        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "string", value);
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, "int"); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, "float"); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") => Get(key, "string") ?? defaultValue;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (prefs.Remove(key)) Save(); }
        public static void DeleteAll() { prefs.Clear(); Save(); }
    }
}
