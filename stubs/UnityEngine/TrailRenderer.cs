// Stand-in for the engine's TrailRenderer.
namespace UnityEngine
{
    public class TrailRenderer : UnityEngine.Renderer { }
}
