// Stand-in for the engine's Resolution.
namespace UnityEngine
{
    public struct Resolution { }
}
