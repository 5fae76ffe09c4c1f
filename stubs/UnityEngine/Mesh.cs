// Stand-in for the engine's Mesh.
namespace UnityEngine
{
    public class Mesh : UnityEngine.Object { }
}
