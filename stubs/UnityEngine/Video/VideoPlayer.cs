// Stand-in for the engine's VideoPlayer.
namespace UnityEngine.Video
{
    public class VideoPlayer : UnityEngine.MonoBehaviour { }
}
