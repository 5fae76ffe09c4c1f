// Stand-in for the engine's VideoClip.
namespace UnityEngine.Video
{
    public class VideoClip { }
}
