// Stand-in for the engine's AudioSource: holds its pan and 3D blend; nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }

        public void PlayOneShot(AudioClip clip) { }
    }
}
