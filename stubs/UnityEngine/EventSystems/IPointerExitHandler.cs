// Stand-in for the engine's IPointerExitHandler.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler : UnityEngine.EventSystems.IEventSystemHandler { }
}
