// Stand-in for the engine's MeshRenderer.
namespace UnityEngine
{
    public class MeshRenderer : UnityEngine.Renderer { }
}
