using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cyvanix.Player
{
    /// <summary>
    /// The start: does Unity's part for the app. It sets the data paths, registers the scenes, loads the
    /// first one and runs frames, taking the touch screen's input as commands on standard input.
    /// </summary>
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            Start(FindRoot(), Environment.GetEnvironmentVariable("CYVANIX_STATE"));
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Execute(line, Console.Out))
                    break;
            }
            Application.Quit();
            return 0;
        }

        /// <summary>The folder that holds Cyvanix.slnx and Assets/.</summary>
        public static string FindRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "Cyvanix.slnx")))
                        return dir.FullName;
                }
            }
            return Directory.GetCurrentDirectory();
        }

        /// <summary>Sets up the engine stand-in and loads the first scene, as the device does at launch.</summary>
        public static void Start(string root, string stateFolder = null)
        {
            var dataPath = Path.Combine(root, "Assets");
            Host.Reset(dataPath, stateFolder ?? Path.Combine(root, "state"));
            ExportPagedAssets(root);
            AndroidMediaDevice.Install();
            AndroidGalleryDevice.Install();
            AppSteroidScene.Install();
            Scenes.Register();
            Application.LoadLevel(Scenes.First);
            Host.Step(FrameTime);
        }

        /// <summary>
        /// The editor's export step: the paged form of the Dornetro repository, made by the project's own
        /// PagedAssets.CreateAsset when it is absent or older than a change to the repository (the export is not tracked).
        /// </summary>
        public static void ExportPagedAssets(string root)
        {
            var paged = Path.Combine(root, Cyvanix.Dornetro.PagedAssetsHelper.StreamingAssetsPath, Cyvanix.Dornetro.PagedAssetsHelper.Folder);
            var repository = new DirectoryInfo(Path.Combine(root, "Assets", "Dornetro", "Repository"));
            if (Directory.Exists(paged))
            {
                if (Directory.GetLastWriteTimeUtc(paged) >= repository.EnumerateFileSystemInfos("*", SearchOption.AllDirectories).Max(i => i.LastWriteTimeUtc))
                    return;
                Directory.Delete(paged, true);
            }
            foreach (var kind in new[] { "aspect", "animation" })
            {
                var output = Path.Combine(paged, kind);
                Directory.CreateDirectory(output);
                var log = new StringBuilder();
                Cyvanix.Dornetro.PagedAssets.CreateAsset(log, Path.Combine(root, "Assets", "Dornetro", "Repository", kind, "registry.xml"), Path.Combine(output, "registry.xml"));
                Debug.Log(log);
            }
        }

        /// <summary>Runs one input command; false when the input asks to quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            string arg = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "wait":
                    Host.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture), FrameTime);
                    break;
                case "click":
                    var point = words.Length > 3 ? new Vector2(Number(words[2]), Number(words[3])) : (Vector2?)null;
                    var count = words.Length > 4 ? int.Parse(words[4]) : 1;
                    Send(arg, output, go => Press(Click(go, point, count).position, count, true));
                    Host.Step(FrameTime);
                    Press(Vector2.zero, 0, false);
                    break;
                case "drag":
                    var delta = new Vector2(Number(words[2]), Number(words[3]));
                    Send(arg, output, go => Drag(go, delta));
                    break;
                case "grid":
                    GUILayout.SelectionGridChoice = int.Parse(arg);
                    break;
                case "key":
                    Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true), true);
                    Host.Step(FrameTime);
                    Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true), false);
                    break;
                case "load":
                    Application.LoadLevel(arg);
                    break;
                case "show":
                    var path = line.Trim().Substring(words[0].Length).Trim();
                    output.Write(Show(path.Length == 0 ? null : path));
                    return true;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    return true;
            }
            Host.Step(FrameTime);
            return true;
        }

        static float Number(string word)
        {
            return float.Parse(word, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A pointer at the point, or at the middle of the object on the screen (UI objects sit in screen space).</summary>
        static PointerEventData Pointer(GameObject go, Vector2? point = null)
        {
            var data = new PointerEventData(EventSystem.current);
            var rect = go.GetComponent<RectTransform>();
            if (point.HasValue)
                data.position = point.Value;
            else if (rect != null)
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                data.position = (corners[0] + corners[2]) / 2;
            }
            data.pressPosition = data.position;
            return data;
        }

        static void Send(string path, TextWriter output, Action<GameObject> action)
        {
            var go = Host.Find(path);
            if (go == null)
                output.WriteLine("no object at " + path);
            else
                action(go);
        }

        /// <summary>A tap on the object, at the point on the screen (default: its middle) with the tap count: the pointer goes
        /// down, up, and the object is clicked.</summary>
        public static PointerEventData Click(GameObject go, Vector2? point = null, int count = 1)
        {
            var data = Pointer(go, point);
            data.clickCount = count;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            return data;
        }

        /// <summary>The finger on the screen at the point, or lifted, as Input polls it: the mouse button and one touch.</summary>
        static void Press(Vector2 position, int count, bool down, Vector2 delta = default(Vector2))
        {
            Input.mousePosition = position;
            Input.SetMouseButton(0, down);
            Input.SetTouches(down ? new[] { new Touch { tapCount = count, deltaPosition = delta, phase = delta == Vector2.zero ? TouchPhase.Began : TouchPhase.Moved } } : new Touch[0]);
        }

        /// <summary>A drag of the pointer across the object, in one move; the finger is down for the frame of the move.</summary>
        public static void Drag(GameObject go, Vector2 delta)
        {
            var data = Pointer(go);
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
            data.delta = delta;
            data.position += delta;
            ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
            Press(data.position, 1, true, delta);
            Host.Step(FrameTime);
            Press(data.position, 0, false);
            data.delta = Vector2.zero;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
        }

        /// <summary>The screen: its orientation, then the active objects below the path, their components, texts and values,
        /// and where the objects that are not UI stand; siblings of one name are told apart as Name#N, as Host.Find reads them.</summary>
        public static string Show(string path)
        {
            var text = new StringBuilder("Screen " + Screen.orientation + Environment.NewLine);
            var roots = path == null ? Host.Roots : new[] { Host.Find(path) }.Where(i => i != null);
            foreach (var root in roots)
                Show(root.transform, 0, text);
            return text.ToString();
        }

        static void Show(Transform t, int depth, StringBuilder text)
        {
            if (!t.gameObject.activeSelf)
                return;
            text.Append(' ', depth * 2).Append(t.name);
            var siblings = t.parent == null ? Host.Roots.Select(i => i.transform) : t.parent.Cast<Transform>();
            var same = siblings.Where(i => i.name == t.name).ToList();
            if (same.Count > 1)
                text.Append('#').Append(same.IndexOf(t) + 1);
            text.Append(" [");
            text.Append(string.Join(", ", t.GetComponents<Component>().Where(i => !(i is Transform)).Select(Describe)));
            text.Append("]");
            if (!(t is RectTransform))
                text.Append(" at ").Append(t.position);
            text.AppendLine();
            foreach (Transform child in t)
                Show(child, depth + 1, text);
        }

        static string Describe(Component c)
        {
            var name = c.GetType().Name + (c is Selectable && !((Selectable)c).interactable ? " (not interactable)" : "");
            if (c is Text)
                return name + " \"" + ((Text)c).text + "\"";
            if (c is Slider)
                return name + " " + ((Slider)c).value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
            if (c is Toggle)
                return name + " " + (((Toggle)c).isOn ? "on" : "off");
            if (c is Behaviour && !((Behaviour)c).enabled)
                return name + " (off)";
            if (c is UnityEngine.Camera)
                return name + " fov " + ((UnityEngine.Camera)c).fieldOfView.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
            if (c is Rigidbody)
                return name + (((Rigidbody)c).isKinematic ? " kinematic" : " not kinematic");
            return name;
        }
    }
}
