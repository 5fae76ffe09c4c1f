// Stand-in for the engine's ExecuteEvents.
namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents { }
}
