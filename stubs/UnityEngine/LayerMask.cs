// Stand-in for the engine's LayerMask.
namespace UnityEngine
{
    public struct LayerMask { }
}
