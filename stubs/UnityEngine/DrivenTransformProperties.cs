// Stand-in for the engine's DrivenTransformProperties.
namespace UnityEngine
{
    public enum DrivenTransformProperties { AnchoredPosition, Anchors, Scale, SizeDeltaX, SizeDeltaY }
}
