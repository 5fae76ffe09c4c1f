// Stand-in for the engine's EventSystem.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UnityEngine.EventSystems.UIBehaviour { }
}
