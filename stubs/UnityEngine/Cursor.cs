// Stand-in for the engine's Cursor: the system pointer's visibility and lock mode, held as set.
namespace UnityEngine
{
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        internal static void Reset() { visible = true; lockState = CursorLockMode.None; }
    }
}
