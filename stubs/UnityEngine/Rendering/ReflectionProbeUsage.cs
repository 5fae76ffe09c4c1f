// Stand-in for the engine's ReflectionProbeUsage: whether a renderer uses reflection probes.
namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1 }
}
