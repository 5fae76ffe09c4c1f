// Stand-in for the engine's CapsuleCollider.
namespace UnityEngine
{
    public class CapsuleCollider : UnityEngine.Collider { }
}
