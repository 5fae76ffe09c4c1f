// Stand-in for the engine's ParticleSystem: no particles are simulated, but its timing is real on the
// game clock: it emits for its duration (or, looping, until stopped), and what it emitted lives on
// for the particles' lifetime. It starts by itself when its object comes alive, if set to.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // The system's settings, as the start's prefabs give them.
        internal float duration = 5f, lifetime = 5f;
        internal bool loop = true, playOnAwake = true;

        [NonSerialized] bool playing, everPlayed, wasLive;
        [NonSerialized] float emitEnd;

        public bool isPlaying => playing && Time.time < emitEnd + lifetime;

        public void Play()
        {
            if (isPlaying) return;
            playing = everPlayed = true;
            emitEnd = loop ? float.PositiveInfinity : Time.time + duration;
        }

        /// Stops emitting; what was emitted lives on.
        public void Stop()
        {
            if (!playing) return;
            playing = false;
            emitEnd = Mathf.Min(emitEnd, Time.time);
        }

        /// Emitting, or particles emitted before still alive.
        public bool IsAlive() => everPlayed && Time.time < emitEnd + lifetime;

        /// Called by the engine loop as its object becomes live or stops being so.
        internal void OnLiveChanged(bool live)
        {
            if (live == wasLive) return;
            wasLive = live;
            if (live && playOnAwake) Play();
            else if (!live) playing = everPlayed = false;
        }
    }
}
