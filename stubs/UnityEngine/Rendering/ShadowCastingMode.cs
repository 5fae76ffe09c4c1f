// Stand-in for the engine's ShadowCastingMode.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off }
}
