// Stand-in for the engine's QueryTriggerInteraction: whether a cast may hit trigger colliders.
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
}
