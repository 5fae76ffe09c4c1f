// Stand-in for the engine's ILayoutController: a component that lays out rects when the layout
// is rebuilt.
namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }
}
