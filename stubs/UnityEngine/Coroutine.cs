// Stand-in for the engine's coroutines and yield instructions: a routine runs to its first yield
// when started, then resumes after Update on later frames (or at the end of the frame) once what it
// waits for is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines keeps one shared list: Start advances a new routine once, and Run is given
    /// endOfFrame false after Update and true at the frame's end, where Ready matches what the
    /// routine waits on to that pass. Stop, a destroyed owner or an owner that is no longer live
    /// only mark a routine done, and it is then pruned from the list.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeTime;
        internal int yieldFrame;
        internal bool done;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in running.Where(c => c.owner == (object)owner && which(c)).ToArray()) c.done = true;
            running.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Debug.LogException(e); return; }
            object current = c.routine.Current;
            if (current is IEnumerator nested && !(current is CustomYieldInstruction)) current = Start(c.owner, nested);
            c.waitingOn = current;
            c.yieldFrame = Time.frameCount;
            if (current is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.waitingOn)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= c.resumeTime && Time.frameCount > c.yieldFrame;
                case CustomYieldInstruction y: return !endOfFrame && !y.keepWaiting;
                case Coroutine inner: return !endOfFrame && inner.done;
                default: return !endOfFrame && Time.frameCount > c.yieldFrame;
            }
        }

        /// Resumes the routines that are due: after Update, or at the end of the frame.
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.owner.isLive) { c.done = true; continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            running.RemoveAll(c => c.done);
        }
    }
}
