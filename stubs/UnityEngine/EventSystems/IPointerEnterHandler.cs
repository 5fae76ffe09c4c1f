// Stand-in for the engine's IPointerEnterHandler: what a component implements to receive PointerEnter.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
