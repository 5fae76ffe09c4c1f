// Stand-in for the engine's IPointerEnterHandler.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : UnityEngine.EventSystems.IEventSystemHandler { }
}
