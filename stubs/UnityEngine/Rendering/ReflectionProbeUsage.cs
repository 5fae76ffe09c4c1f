// Stand-in for the engine's ReflectionProbeUsage.
namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage { Off }
}
