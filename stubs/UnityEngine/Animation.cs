// Stand-in for the engine's Animation.
namespace UnityEngine
{
    public class Animation : UnityEngine.Behaviour { }
}
