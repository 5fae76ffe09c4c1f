// Stand-in for the engine's QueryTriggerInteraction.
namespace UnityEngine
{
    public enum QueryTriggerInteraction { Ignore }
}
