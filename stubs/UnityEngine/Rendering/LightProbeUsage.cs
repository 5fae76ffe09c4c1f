// Stand-in for the engine's LightProbeUsage.
namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off }
}
