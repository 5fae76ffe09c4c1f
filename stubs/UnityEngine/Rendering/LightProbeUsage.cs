// Stand-in for the engine's LightProbeUsage: whether a renderer is lit by light probes.
namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
}
