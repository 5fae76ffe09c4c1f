// Stand-in for the engine's MeshFilter.
namespace UnityEngine
{
    public class MeshFilter : UnityEngine.Component { }
}
