// Stand-in for the engine's ISubmitHandler.
namespace UnityEngine.EventSystems
{
    public interface ISubmitHandler : UnityEngine.EventSystems.IEventSystemHandler { }
}
