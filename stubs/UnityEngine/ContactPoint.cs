// Stand-in for the engine's ContactPoint.
namespace UnityEngine
{
    public struct ContactPoint { }
}
