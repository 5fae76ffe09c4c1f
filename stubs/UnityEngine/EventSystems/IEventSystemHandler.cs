// Stand-in for the engine's IEventSystemHandler.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
}
