// Stand-in for Unity's player: its scene list (RegisterScene), its frame loop (Step, Run) and its import of assets
// (RegisterResource: what Resources.Load returns); the Player and the tests drive the stand-in through it.
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        public static TextWriter Log { get; set; } = Console.Out;

        // Destroys every object, forgets the scenes, resources, input, the Android handlers, time and coroutines, sets
        // the platform back to Android and the folders, and reads the preferences kept in the new one.
        public static void Reset(string dataPath, string persistentDataPath)
        {
            PlayerLoop.Reset();
            Resources.Reset();
            Application.Reset(dataPath, persistentDataPath);
            Time.Reset();
            Input.Reset();
            AndroidJavaObject.ClearClasses();
            GUILayout.SelectionGridChoice = null;
            Handheld.ActivityIndicatorShown = false;
            PlayerPrefs.Load();
        }

        public static RuntimePlatform Platform { get { return Application.platform; } set { Application.platform = value; } }
        public static void RegisterScene(string name, Action build) => Application.scenes[name] = build;

        public static void Step(float deltaTime) => PlayerLoop.Step(deltaTime);
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float end = Time.unscaledTime + seconds - deltaTime / 2; Time.unscaledTime < end;) Step(deltaTime);
        }

        public static IEnumerable<GameObject> Roots => PlayerLoop.Roots();

        // "Root/Child/Child" from a root of the loaded scene; inactive objects too. "Name#2" is the second of the
        // siblings so named.
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = PlayerLoop.Roots().Select(r => r.transform);
            Transform found = null;
            foreach (var segment in path.Split('/'))
            {
                int hash = segment.LastIndexOf('#');
                string name = hash < 0 ? segment : segment.Substring(0, hash);
                int index = hash < 0 ? 1 : int.Parse(segment.Substring(hash + 1));
                found = level.Where(t => t.name == name).Skip(index - 1).FirstOrDefault();
                if (found == null) return null;
                level = found.Cast<Transform>();
            }
            return found.gameObject;
        }

        // What Resources.Load(path) returns. A GameObject given here becomes a prefab: out of the scene, never active
        // in it, copied into it by Instantiate.
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.transform.SetParent(null, false);
                go.isAsset = true;
                PlayerLoop.RefreshActivation(go);
            }
            Resources.Register(path, asset);
        }
    }
}
