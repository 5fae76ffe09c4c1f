// Stand-in for the engine's RectTransform.
namespace UnityEngine
{
    public class RectTransform : UnityEngine.Transform
    {
        public enum Axis { Horizontal, Vertical }
    }
}
