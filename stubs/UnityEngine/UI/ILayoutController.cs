// Stand-in for the engine's ILayoutController.
namespace UnityEngine.UI
{
    public interface ILayoutController { }
}
