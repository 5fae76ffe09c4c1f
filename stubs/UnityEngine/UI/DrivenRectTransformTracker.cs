// Stand-in for the engine's DrivenRectTransformTracker.
namespace UnityEngine.UI
{
    public struct DrivenRectTransformTracker { }
}
