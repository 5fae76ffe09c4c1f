// Stand-in for the engine's AnimationState: one clip's play position, worked out from the game clock
// (the time reached at the last change plus the time since, at its speed), and how far its clip's
// events were sent.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationState
    {
        internal string name;
        internal AnimationClip clip;
        internal bool playing;
        float timeAtStamp, stamp, rate = 1f, sent = -1f;

        float length => clip != null ? clip.length : 0f;
        float time => timeAtStamp + (playing ? (Time.time - stamp) * rate : 0f);
        internal bool isPlaying => playing && time >= 0f && time < length;

        internal void Restart() { playing = true; Rebase(0f); sent = -1f; }
        void Rebase(float at) { timeAtStamp = at; stamp = Time.time; }

        /// Sends the events that the play passed since the last call to the object's behaviours.
        internal void SendEvents(GameObject target)
        {
            if (!playing || clip == null) return;
            float now = Mathf.Min(time, length);
            foreach (AnimationEvent e in clip.events.ToArray())
                if (e.time > sent && e.time <= now) target.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
            sent = Mathf.Max(sent, now);
        }

        public float speed { get => rate; set { Rebase(time); rate = value; } }
        /// A jump of the play position passes no events.
        public float normalizedTime { get => length > 0f ? time / length : 0f; set { Rebase(value * length); sent = value * length; } }
    }
}
