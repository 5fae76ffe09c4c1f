// Stand-in for the engine's Renderer: holds its material, shadow and probe settings and whether it
// is on; nothing is drawn. Reading `material` gives the renderer its own copy of the shared one.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        bool ownCopy;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial { get => shared; set { shared = value; ownCopy = false; } }
        public Material material
        {
            get
            {
                if (!ownCopy && shared != null) { shared = Instantiate(shared); ownCopy = true; }
                return shared;
            }
            set { shared = value; ownCopy = true; }
        }
    }
}
