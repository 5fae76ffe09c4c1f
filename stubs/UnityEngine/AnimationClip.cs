// Stand-in for the engine's AnimationClip.
namespace UnityEngine
{
    public class AnimationClip : UnityEngine.Object { }
}
