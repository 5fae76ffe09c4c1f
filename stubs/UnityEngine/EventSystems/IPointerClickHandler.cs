// Stand-in for the engine's IPointerClickHandler: what a component implements to receive PointerClick.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
