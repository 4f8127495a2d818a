// Stand-in for the Unity engine: Input and Gyroscope as state that the host or a test sets; a change made in frame N shows its Down/Up edge in frame N + 1.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Gyroscope
    {
        public bool enabled { get; set; }
        /// <summary>
        /// Attitude here is settable and changes only when set; Unity's is read-only and comes from
        /// the device.
        /// </summary>
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    public static partial class Input
    {
        struct Button { public bool held; public int downFrame, upFrame; }

        static readonly Dictionary<KeyCode, Button> s_Keys = new Dictionary<KeyCode, Button>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];
        static int s_TouchFrame;
        static bool s_TouchMouse;
        static Vector3 s_MousePosition;
        static Gyroscope s_Gyro = new Gyroscope();

        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Gyroscope gyro { get { return s_Gyro; } }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        static int NextFrame { get { return Time.frameCount + 1; } }
        static Button Get(KeyCode k) { Button b; s_Keys.TryGetValue(k, out b); return b; }
        static bool Held(KeyCode k) { return Get(k).held || (k == KeyCode.Mouse0 && s_TouchMouse); }
        static void Change(KeyCode k, bool wasHeld)
        {
            bool now = Held(k);
            if (now == wasHeld) return;
            Button b = Get(k);
            if (now) b.downFrame = NextFrame; else b.upFrame = NextFrame;
            s_Keys[k] = b;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            bool was = Held(key);
            Button b = Get(key); b.held = down; s_Keys[key] = b;
            Change(key, was);
        }
        public static void SetMouseButton(int button, bool down) { SetKey(MouseKey(button), down); }
        public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
            s_TouchFrame = NextFrame;
            bool active = false;
            foreach (var t in s_Touches) if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) active = true;
            if (!simulateMouseWithTouches) return;
            if (s_Touches.Length > 0) s_MousePosition = s_Touches[0].position;
            bool was = Held(KeyCode.Mouse0);
            s_TouchMouse = active;
            Change(KeyCode.Mouse0, was);
        }
        public static void ResetState()
        {
            s_Keys.Clear(); s_Axes.Clear();
            s_Touches = new Touch[0]; s_TouchFrame = 0; s_TouchMouse = false;
            s_MousePosition = Vector3.zero;
            s_Gyro = new Gyroscope();
            simulateMouseWithTouches = true;
        }

        static Touch[] CurrentTouches()
        {
            // Touches age on the first read in a later frame: Ended and Canceled ones drop, and
            // the rest turn Stationary with zero delta until set again, whereas Unity reads
            // touches from the device each frame.
            if (Time.frameCount > s_TouchFrame && s_Touches.Length > 0)
            {
                var aged = new List<Touch>();
                foreach (var t in s_Touches)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                    Touch a = t; a.phase = TouchPhase.Stationary; a.deltaPosition = Vector2.zero; a.deltaTime = 0f;
                    aged.Add(a);
                }
                s_Touches = aged.ToArray();
                s_TouchFrame = Time.frameCount;
            }
            return s_Touches;
        }
        public static int touchCount { get { return CurrentTouches().Length; } }
        public static Touch GetTouch(int index)
        {
            Touch[] t = CurrentTouches();
            if (index < 0 || index >= t.Length) throw new ArgumentException("Index out of bounds.");
            return t[index];
        }

        static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
            return KeyCode.Mouse0 + button;
        }
        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "escape": return KeyCode.Escape;
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
                case "delete": return KeyCode.Delete;
                case "menu": return KeyCode.Menu;
                case "mouse 0": return KeyCode.Mouse0;
                case "mouse 1": return KeyCode.Mouse1;
                case "mouse 2": return KeyCode.Mouse2;
            }
            // Only the names above are known, so other names Unity accepts, such as "left shift",
            // throw here.
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetKey(KeyCode key) { return Held(key); }
        public static bool GetKeyDown(KeyCode key) { return Get(key).downFrame == Time.frameCount && Time.frameCount > 0; }
        public static bool GetKeyUp(KeyCode key) { return Get(key).upFrame == Time.frameCount && Time.frameCount > 0; }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }
        /// <summary>
        /// An axis never set reads 0 here; Unity throws ArgumentException for an axis not set up in
        /// its input manager.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }

        public static bool anyKey
        {
            get { if (s_TouchMouse) return true; foreach (var b in s_Keys.Values) if (b.held) return true; return false; }
        }
    }
}
