// Stand-in for the Unity engine (UnityEngine.Input, Screen, Handheld): the device's input, set by the host between
// frames (Input.SetKey, SetMouseButton, mousePosition, SetTouches), and its screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public partial struct Touch
    {
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public partial class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static partial class Input
    {
        // The Input Manager's default axes and buttons.
        static readonly string[] axisNames = { "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel" };
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axisName)
        {
            if (Array.IndexOf(axisNames, axisName) < 0) throw new UnityException("Input Axis " + axisName + " is not setup.");
            // A known axis always reads 0 here, whatever keys or mouse position the host sets.
            // Unity reads the axis from the input devices.
            return 0f;
        }
        public static bool GetButton(string buttonName)
        {
            if (Array.IndexOf(axisNames, buttonName) < 0) throw new UnityException("Input Button " + buttonName + " is not setup.");
            // A known button is always false, even when its key is held through SetKey. Unity
            // reports the state of the keys mapped to the button.
            return false;
        }

        // The host's side.
        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetTouches(params Touch[] current) => touchList = (Touch[])current.Clone();

        internal static void EndFrame()
        {
            before.Clear();
            before.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            before.Clear();
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    // A phone held upright.
    public static partial class Screen
    {
        /// <summary>
        /// The size is fixed here: setting orientation to a landscape value leaves width and height
        /// as they are. In Unity they follow the actual screen.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    // The device's busy indicator: there is no screen to show it on.
    public static partial class Handheld
    {
        /// <summary>Whether the device's activity indicator is on the screen (stand-in only, for the host).</summary>
        public static bool ActivityIndicatorShown { get; internal set; }
        /// <summary>
        /// The style is ignored in this stub.
        /// </summary>
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { ActivityIndicatorShown = true; }
        public static void StopActivityIndicator() { ActivityIndicatorShown = false; }
    }
}
