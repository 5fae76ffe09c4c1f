// Stand-in for the A* Pathfinding Project's Seeker: takes one path request at a time and answers it
// through its callback on a later frame, as the pathfinder does.
using UnityEngine;

namespace Pathfinding
{
    public class Seeker : MonoBehaviour
    {
        public int traversableTags = -1;

        ABPath pending;
        OnPathDelegate pendingCallback;
        int pendingMask, requestedFrame;

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback, int graphMask) =>
            StartPath(new ABPath { startPoint = start, endPoint = end }, callback, graphMask);

        /// A new request replaces one not yet answered.
        public Path StartPath(Path p, OnPathDelegate callback, int graphMask)
        {
            pending = (ABPath)p; pendingCallback = callback; pendingMask = graphMask; requestedFrame = Time.frameCount;
            return p;
        }

        void Update()
        {
            if (pending == null || requestedFrame >= Time.frameCount) return;
            ABPath p = pending; OnPathDelegate callback = pendingCallback;
            pending = null; pendingCallback = null;
            if (AstarPath.active != null) AstarPath.active.Calculate(p, pendingMask, traversableTags);
            else { Debug.LogError("No AstarPath object in the scene"); p.error = true; }
            callback?.Invoke(p);
        }
    }
}
