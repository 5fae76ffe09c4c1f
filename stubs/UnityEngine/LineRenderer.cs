// Stand-in for the engine's LineRenderer.
namespace UnityEngine
{
    public class LineRenderer : UnityEngine.Renderer { }
}
