// Stand-in for the engine's AnimationClip: a named clip of a given length in seconds (no curves).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }
}
