// Stand-in for the engine's IPointerExitHandler: what a component implements to receive PointerExit.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
