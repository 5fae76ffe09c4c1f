// Stand-in for the engine's MeshRenderer: a Renderer for the mesh of its object's MeshFilter.
namespace UnityEngine
{
    public class MeshRenderer : Renderer { }
}
