// Stand-in for the engine's BaseEventData.
namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
}
