// Stand-in for the engine's AudioSource.
namespace UnityEngine
{
    public class AudioSource : UnityEngine.Behaviour { }
}
