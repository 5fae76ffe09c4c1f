// Stand-in for the engine's AnimationState: one clip's play position, worked out from the game clock
// (the time reached at the last change plus the time since, at its speed).
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationState
    {
        internal string name;
        internal AnimationClip clip;
        internal bool playing;
        float timeAtStamp, stamp, rate = 1f;

        float length => clip != null ? clip.length : 0f;
        float time => timeAtStamp + (playing ? (Time.time - stamp) * rate : 0f);
        internal bool isPlaying => playing && time >= 0f && time < length;

        internal void Restart() { playing = true; Rebase(0f); }
        void Rebase(float at) { timeAtStamp = at; stamp = Time.time; }

        public float speed { get => rate; set { Rebase(time); rate = value; } }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => Rebase(value * length); }
    }
}
