// Stand-in for the engine's Physics.
namespace UnityEngine
{
    public static class Physics { }
}
