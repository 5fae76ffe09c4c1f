// Stand-in for the engine's Selectable.
namespace UnityEngine.UI
{
    public class Selectable : UnityEngine.EventSystems.UIBehaviour { }
}
