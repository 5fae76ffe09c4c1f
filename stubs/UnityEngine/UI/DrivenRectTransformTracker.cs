// Stand-in for the engine's DrivenRectTransformTracker: records which parts of which rects a
// layout component drives, until cleared.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public struct DrivenRectTransformTracker
    {
        List<(Object driver, RectTransform rect, DrivenTransformProperties parts)> driven;

        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) =>
            (driven ??= new List<(Object, RectTransform, DrivenTransformProperties)>()).Add((driver, rectTransform, drivenProperties));

        public void Clear() => driven = null;
    }
}
