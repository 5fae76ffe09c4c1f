// Stand-in for the engine's ISubmitHandler: what a component implements to receive Submit.
namespace UnityEngine.EventSystems
{
    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}
