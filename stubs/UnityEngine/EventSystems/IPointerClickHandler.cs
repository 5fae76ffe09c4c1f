// Stand-in for the engine's IPointerClickHandler.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : UnityEngine.EventSystems.IEventSystemHandler { }
}
