// Stand-in for the engine's AnimationEvent: a function of the animated object's behaviours, called
// with a string when a clip's play passes a time in it.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName;
        public string stringParameter;
        public float time;
    }
}
