// Stand-in for the engine's RaycastHit.
namespace UnityEngine
{
    public struct RaycastHit { }
}
