// Stand-in for the engine's ShadowCastingMode: whether a renderer casts shadows.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}
