// Stand-in for the engine's TrailRenderer: draws nothing, so it keeps no trail points to clear.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }
}
