// Stand-in for the engine's Input: keys, mouse buttons and the mouse position, set by the host
// between frames. A key is held by name; a press lasts from its frame to the next one's end.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Equals = 61, LeftBracket = 91, RightBracket = 93,
        A = 97, D = 100, R = 114, S = 115, W = 119, LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();

        internal static void Hold(string name) { if (held.Add(name)) down.Add(name); }
        internal static void Release(string name) { if (held.Remove(name)) up.Add(name); }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        // A reset also puts the mouse back at the corner, as a new start finds it.
        internal static void Clear() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
        internal static bool IsHeld(string name) => held.Contains(name);
        internal static bool WentDown(string name) => down.Contains(name);
        internal static bool WentUp(string name) => up.Contains(name);
        /// A named axis: +1 while NAME is held, -1 while -NAME is held.
        internal static float Axis(string name) => (IsHeld(name) ? 1f : 0f) - (IsHeld("-" + name) ? 1f : 0f);

        public static bool GetKeyDown(KeyCode key) => WentDown(key.ToString());
        public static bool GetMouseButton(int button) => IsHeld("Mouse" + button);
        public static bool GetMouseButtonDown(int button) => WentDown("Mouse" + button);
        public static bool GetMouseButtonUp(int button) => WentUp("Mouse" + button);
        public static Vector3 mousePosition { get; internal set; }
        public static bool mousePresent => true;
    }
}
