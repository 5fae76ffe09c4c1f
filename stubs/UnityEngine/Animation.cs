// Stand-in for the engine's Animation: plays its clips by name on the game clock (nothing is posed);
// a state plays from Play until its clip's length has passed at its speed. The default clip plays
// when the object comes alive unless playAutomatically is off; each frame after Update the events
// that the playing clips passed are sent to the object's behaviours.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;
        bool wasLive;

        public bool playAutomatically { get; set; } = true;

        /// The clip that Play() plays; it also gets a state of its own name.
        public AnimationClip clip
        {
            get => defaultClip;
            set { defaultClip = value; if (value != null && Find(value.name) == null) AddClip(value, value.name); }
        }

        public bool isPlaying
        {
            get { foreach (AnimationState s in states) if (s.isPlaying) return true; return false; }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = Find(newName);
            if (s == null) states.Add(s = new AnimationState { name = newName });
            s.clip = clip;
        }

        public bool Play() => defaultClip != null && Play(defaultClip.name);

        /// Starts the named state from its beginning and stops the others.
        public bool Play(string animation)
        {
            AnimationState s = Find(animation);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState other in states) other.playing = false;
            s.Restart();
            return true;
        }

        AnimationState Find(string name) => states.Find(s => s.name == name);

        /// Called by the engine loop as it becomes live (its object active, itself enabled) or stops being so.
        internal void OnLiveChanged(bool live)
        {
            if (live == wasLive) return;
            wasLive = live;
            if (live && playAutomatically) Play();
        }

        /// Called by the engine loop once a frame.
        internal void SendEvents()
        {
            foreach (AnimationState s in states.ToArray()) s.SendEvents(gameObject);
        }

        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
    }
}
