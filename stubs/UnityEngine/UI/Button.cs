// Stand-in for the engine's Button.
namespace UnityEngine.UI
{
    public class Button : UnityEngine.UI.Selectable, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.ISubmitHandler { }
}
