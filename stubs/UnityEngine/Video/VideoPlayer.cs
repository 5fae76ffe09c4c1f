// Stand-in for the engine's VideoPlayer: shows nothing, but plays its clip on the frame clock: one
// video frame per engine frame (both 60 a second), raising loopPointReached at the clip's end, then
// starting over when looping or stopping otherwise.
namespace UnityEngine.Video
{
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        VideoClip current;
        long frameIndex;
        bool playing, paused;

        public event EventHandler loopPointReached;

        /// Setting a clip stops the one playing.
        public VideoClip clip
        {
            get => current;
            set { if (current == value) return; Stop(); current = value; }
        }

        public bool isLooping { get; set; }
        public bool isPlaying => playing;
        public bool isPaused => paused;
        public long frame { get => frameIndex; set => frameIndex = value; }
        public double time { get => frameIndex / VideoClip.FrameRate; set => frameIndex = (long)System.Math.Round(value * VideoClip.FrameRate); }

        public void Play()
        {
            if (current == null) return;
            playing = true;
            paused = false;
        }

        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void Stop() { playing = paused = false; frameIndex = 0; }

        void Update()
        {
            if (!playing) return;
            if (current == null) { Stop(); return; }
            frameIndex++;
            if (frameIndex < (long)current.frameCount) return;
            if (isLooping) frameIndex = 0;
            else Stop();
            loopPointReached?.Invoke(this);
        }
    }
}
