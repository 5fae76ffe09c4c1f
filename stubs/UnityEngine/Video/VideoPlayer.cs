// Stand-in for the engine's VideoPlayer: shows nothing, but plays its clip on the frame clock: one
// video frame per engine frame (both 60 a second), stopping at the clip's end.
namespace UnityEngine.Video
{
    public class VideoPlayer : MonoBehaviour
    {
        VideoClip current;
        long frameIndex;
        bool playing;

        /// Setting a clip stops the one playing.
        public VideoClip clip
        {
            get => current;
            set { if (current == value) return; Stop(); current = value; }
        }

        public bool isPlaying => playing;

        public void Play()
        {
            if (current == null) return;
            playing = true;
        }

        public void Stop() { playing = false; frameIndex = 0; }

        void Update()
        {
            if (!playing) return;
            if (current == null) { Stop(); return; }
            frameIndex++;
            if (frameIndex >= (long)current.frameCount) Stop();
        }
    }
}
