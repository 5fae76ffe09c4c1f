// Stand-in for the engine's PointerEventData.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : UnityEngine.EventSystems.BaseEventData { }
}
