// Stand-in for the engine's Graphic: a UI element with a colour, drawn by its canvas over the
// rect of its RectTransform. Finds the topmost graphic at a screen point (later in the hierarchy
// is drawn on top).
using System.Linq;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : EventSystems.UIBehaviour
    {
        RectTransform rectTransformRef;

        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => rectTransformRef != null ? rectTransformRef : rectTransformRef = GetComponent<RectTransform>();
        public virtual void SetNativeSize() { }

        /// The text it shows on a canvas, for the start's `screen`; null for what shows no text.
        internal virtual string shownText => null;

        /// Its rect in screen pixels, when it is drawn (enabled, on an active object under an enabled canvas).
        internal bool ScreenRect(out Rect screenRect)
        {
            screenRect = default;
            RectTransform rt = rectTransform;
            Canvas canvas = Canvas.RootOf(transform);
            if (!isActiveAndEnabled || rt == null || canvas == null) return false;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector2[] points = corners.Select(canvas.ScreenPoint).ToArray();
            float xMin = points.Min(p => p.x), yMin = points.Min(p => p.y);
            screenRect = new Rect(xMin, yMin, points.Max(p => p.x) - xMin, points.Max(p => p.y) - yMin);
            return true;
        }

        internal static GameObject TopmostAt(Vector2 point)
        {
            GameObject top = null;
            foreach (GameObject root in EngineLoop.LiveObjects())
            {
                if (root.transform.parent != null) continue;
                foreach (GameObject go in root.SelfAndDescendants(false))
                    foreach (Graphic g in go.GetComponents<Graphic>())
                        if (g.ScreenRect(out Rect r) && point.x >= r.xMin && point.x <= r.xMax && point.y >= r.yMin && point.y <= r.yMax) top = go;
            }
            return top;
        }
    }
}
