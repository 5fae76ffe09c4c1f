// Stand-in for the engine's PointerEventData: a mouse event, with the mouse's screen position.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        internal Vector2 position { get; set; }
    }
}
