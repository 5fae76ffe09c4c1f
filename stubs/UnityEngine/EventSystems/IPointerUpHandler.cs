// Stand-in for the engine's IPointerUpHandler: what a component implements to receive PointerUp.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
