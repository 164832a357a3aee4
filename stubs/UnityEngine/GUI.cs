// Stand-in for the Unity engine (UnityEngine immediate-mode GUI, called from OnGUI): nothing is drawn.
// GUI.RepeatButton answers from the mouse (Input) over its rect; GUILayout.SelectionGrid answers the choice
// the host made (SelectionGridChoice, stand-in only), else keeps the current selection.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public sealed partial class GUIStyle
    {
        public string name;
    }

    public sealed partial class GUISkin : ScriptableObject
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s;
            if (!styles.TryGetValue(styleName, out s))
            {
                styles[styleName] = s = new GUIStyle { name = styleName };
            }
            return s;
        }
    }

    public sealed partial class GUILayoutOption
    {
    }

    public sealed partial class Event
    {
        public static Event current { get; } = new Event();

        public void Use()
        {
        }
    }

    public partial class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();

        // True while the left mouse button is held over the rect (GUI space: y down from the top).
        public static bool RepeatButton(Rect position, string text)
        {
            var m = Input.mousePosition;
            return Input.GetMouseButton(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }

    public partial class GUILayout
    {
        // Stand-in only: the next selection grid's choice, taken once.
        public static int? SelectionGridChoice;

        public static void Label(string text)
        {
        }

        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            var choice = SelectionGridChoice;
            SelectionGridChoice = null;
            return choice.HasValue && choice.Value >= 0 && choice.Value < contents.Length ? choice.Value : selected;
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }
    }
}
