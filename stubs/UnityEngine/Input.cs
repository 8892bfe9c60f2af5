// Stand-in for the Unity engine: Input, fed by the console host (keys, mouse, wheel; a still gyro).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        /// <summary>
        /// These values are fixed whatever enabled is set to, unlike a device's gyroscope in Unity,
        /// which tracks the device's motion.
        /// </summary>
        public Quaternion attitude { get { return Quaternion.identity; } }
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
        public Vector3 gravity { get { return new Vector3(0f, 0f, -1f); } }
        public Vector3 userAcceleration { get { return Vector3.zero; } }
        public float updateInterval { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(), s_OneFrame = new HashSet<KeyCode>();
        static Vector3 s_Mouse, s_MouseNext, s_MouseDelta;
        static float s_Scroll, s_ScrollNext;
        static readonly Gyroscope s_Gyro = new Gyroscope();
        static Input() { Engine.OnReset(() => { s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Pressed.Clear(); s_OneFrame.Clear(); s_Mouse = s_MouseNext = s_MouseDelta = Vector3.zero; s_Scroll = s_ScrollNext = 0f; }); }

        // The host's side: keys held for one frame, the pointer, its buttons and the wheel.
        public static void HostKeys(IEnumerable<KeyCode> keys) { foreach (KeyCode k in keys) s_OneFrame.Add(k); }
        public static void HostMouse(float x, float y) { s_MouseNext = new Vector3(x, y, 0f); }
        public static void HostButton(int button, bool down) { if (down) s_Pressed.Add(KeyCode.Mouse0 + button); else s_Pressed.Remove(KeyCode.Mouse0 + button); }
        public static void HostWheel(float delta) { s_ScrollNext += delta; }

        internal static void BeginFrame()
        {
            HashSet<KeyCode> prev = s_Held;
            s_Held = new HashSet<KeyCode>(s_Pressed.Concat(s_OneFrame));
            s_OneFrame.Clear();
            s_Down = new HashSet<KeyCode>(s_Held.Except(prev));
            s_Up = new HashSet<KeyCode>(prev.Except(s_Held));
            s_MouseDelta = s_MouseNext - s_Mouse;
            s_Mouse = s_MouseNext;
            s_Scroll = s_ScrollNext;
            s_ScrollNext = 0f;
        }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
        /// <summary>
        /// A name that matches no KeyCode is looked up here as KeyCode.None, whereas Unity throws
        /// an ArgumentException for an unknown key name.
        /// </summary>
        static KeyCode Parse(string name) { return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None; }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get { return s_Mouse; } }
        public static Vector2 mouseScrollDelta { get { return new Vector2(0f, s_Scroll); } }
        public static bool mousePresent { get { return true; } }
        /// <summary>
        /// Only these three axes move, driven by the host's wheel and pointer. Any other name gives
        /// 0 here, even Horizontal or Vertical, whereas Unity throws for an axis that is not set up
        /// in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse ScrollWheel": return s_Scroll * 0.1f;
                case "Mouse X": return s_MouseDelta.x * 0.1f;
                case "Mouse Y": return s_MouseDelta.y * 0.1f;
                default: return 0f;
            }
        }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index)); }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; }
        public static Gyroscope gyro { get { return s_Gyro; } }
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
        /// <summary>
        /// Always empty here, because the host's keys carry no text; Unity gives the characters
        /// typed in the frame.
        /// </summary>
        public static string inputString { get { return ""; } }
        /// <summary>
        /// An empty body: Unity resets all axes and buttons to zero for a frame, but this stub
        /// changes nothing.
        /// </summary>
        public static void ResetInputAxes() { }
    }
}
