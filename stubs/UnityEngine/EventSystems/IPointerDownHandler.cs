// Stand-in for the engine's IPointerDownHandler.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : UnityEngine.EventSystems.IEventSystemHandler { }
}
