// Stand-in for the engine's LayoutRebuilder: a rect marked for rebuild has its layout controllers
// (the enabled ones in it and below it) run, widths then heights, once the frame is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        static readonly List<RectTransform> marked = new List<RectTransform>();

        static LayoutRebuilder() => EngineLoop.Rendered += Rebuild;

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect != null && !marked.Contains(rect)) marked.Add(rect);
        }

        static void Rebuild()
        {
            RectTransform[] due = marked.ToArray();
            marked.Clear();
            foreach (RectTransform rect in due)
            {
                if (rect == null) continue;
                ILayoutController[] controllers = rect.gameObject.SelfAndDescendants(false)
                    .SelectMany(g => g.GetComponents<ILayoutController>())
                    .Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).ToArray();
                foreach (ILayoutController c in controllers) c.SetLayoutHorizontal();
                foreach (ILayoutController c in controllers) c.SetLayoutVertical();
            }
        }
    }
}
