// Stand-in for the engine's AnimationState.
namespace UnityEngine
{
    public class AnimationState { }
}
