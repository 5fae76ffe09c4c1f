// Stand-in for the engine's ILayoutSelfController.
namespace UnityEngine.UI
{
    public interface ILayoutSelfController : UnityEngine.UI.ILayoutController { }
}
