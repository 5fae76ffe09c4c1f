// Stand-in for the engine's AnimationClip: a named clip of a given length in seconds (no curves) with
// its events in time order.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public float length { get; internal set; }

        /// Adds an event after those at the same time or before.
        public void AddEvent(AnimationEvent evt) => events.Insert(events.FindLastIndex(e => e.time <= evt.time) + 1, evt);
    }
}
