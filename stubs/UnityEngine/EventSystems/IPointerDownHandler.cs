// Stand-in for the engine's IPointerDownHandler: what a component implements to receive PointerDown.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
