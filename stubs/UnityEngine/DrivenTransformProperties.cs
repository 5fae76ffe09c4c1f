// Stand-in for the engine's DrivenTransformProperties: which parts of a RectTransform a layout
// component drives (flags).
using System;

namespace UnityEngine
{
    [Flags]
    public enum DrivenTransformProperties { None = 0, AnchoredPosition = 1, Anchors = 2, Scale = 4, SizeDeltaX = 8, SizeDeltaY = 16 }
}
