// Stand-in for the engine's CanvasScaler: scales its canvas with the screen against a reference
// resolution, matching the width, the height or between the two (on a log scale).
namespace UnityEngine.UI
{
    public class CanvasScaler : UnityEngine.EventSystems.UIBehaviour
    {
        Vector2 reference = new Vector2(800f, 600f);
        float match;

        public Vector2 referenceResolution { get => reference; set => Reshape(() => reference = value); }
        public float matchWidthOrHeight { get => match; set => Reshape(() => match = value); }

        internal float Factor(Vector2 screen)
        {
            if (reference.x <= 0f || reference.y <= 0f) return 1f;
            float logWidth = (float)System.Math.Log2(screen.x / reference.x), logHeight = (float)System.Math.Log2(screen.y / reference.y);
            return Mathf.Pow(2f, Mathf.Lerp(logWidth, logHeight, match));
        }

        void Reshape(System.Action set)
        {
            if (transform is RectTransform rt) rt.Reshape(set);
            else set();
        }
    }
}
