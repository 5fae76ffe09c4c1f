// Stand-in for the engine's IPointerUpHandler.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : UnityEngine.EventSystems.IEventSystemHandler { }
}
