// Stand-in for the engine's Gizmos.
namespace UnityEngine
{
    public class Gizmos { }
}
