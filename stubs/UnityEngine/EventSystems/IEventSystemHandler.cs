// Stand-in for the engine's IEventSystemHandler: the base of every event handler interface.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
}
