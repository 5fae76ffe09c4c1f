// Stand-in for the engine's VideoClip: a named video of a number of frames at 60 frames a second
// (no pictures are held).
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public ulong frameCount { get; internal set; }
    }
}
