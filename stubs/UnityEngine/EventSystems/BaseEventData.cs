// Stand-in for the engine's BaseEventData: what an event sent to handlers carries (its event system).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        internal EventSystem eventSystem { get; }
    }
}
