// Stand-in for the engine's ILayoutSelfController: a layout controller that lays out its own rect.
namespace UnityEngine.UI
{
    public interface ILayoutSelfController : ILayoutController { }
}
