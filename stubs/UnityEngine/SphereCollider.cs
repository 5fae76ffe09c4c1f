// Stand-in for the engine's SphereCollider.
namespace UnityEngine
{
    public class SphereCollider : UnityEngine.Collider { }
}
