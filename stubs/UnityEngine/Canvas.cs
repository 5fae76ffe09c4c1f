// Stand-in for the engine's Canvas: the root of a UI drawn over the screen (by its camera, when it
// names one). A root canvas's rect covers the screen, shrunk or grown by a canvas scaler on it.
// Works out the screen point of a point in a canvas's world space.
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        internal static Vector2 screenSize => new Vector2(Screen.width, Screen.height);

        public Camera worldCamera { get; set; }

        internal float scaleFactor => GetComponent<CanvasScaler>() is CanvasScaler scaler && scaler.enabled ? scaler.Factor(screenSize) : 1f;
        /// The size of a root canvas's rect.
        internal Vector2 size => screenSize / scaleFactor;

        /// The root canvas that draws what is on t: null when there is none, a canvas on the way is
        /// off, or the root's camera is.
        internal static Canvas RootOf(Transform t)
        {
            Canvas root = null;
            for (; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() is Canvas c)
                {
                    if (!c.enabled) return null;
                    root = c;
                }
            return root != null && root.worldCamera != null && !root.worldCamera.isActiveAndEnabled ? null : root;
        }

        /// Screen pixels (origin bottom left, as the mouse position) of a world point drawn by this canvas.
        internal Vector2 ScreenPoint(Vector3 world)
        {
            Vector3 local = transform.InverseTransformPoint(world);
            return new Vector2(local.x, local.y) * scaleFactor + screenSize * 0.5f;
        }
    }
}
