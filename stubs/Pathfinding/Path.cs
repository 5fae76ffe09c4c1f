// Stand-in for the A* Pathfinding Project's paths: a request, its result points and the claims that
// keep it in use.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public abstract class Path
    {
        public bool error;
        public List<Vector3> vectorPath = new List<Vector3>();
        internal readonly List<object> claimedBy = new List<object>();

        public void Claim(object o) => claimedBy.Add(o);
        public void Release(object o) => claimedBy.Remove(o);
    }

    public class ABPath : Path
    {
        public GraphNode startNode, endNode;
        internal Vector3 startPoint, endPoint;
    }

    /// A path that wanders searchLength cost units (a thousand to a world unit) from its start,
    /// leaning towards aim by aimStrength (0 no lean, 1 straight at it).
    public class RandomPath : ABPath
    {
        public Vector3 aim;
        public float aimStrength;
        internal int searchLength;

        public static RandomPath Construct(Vector3 start, int length) => new RandomPath { startPoint = start, searchLength = length };

        internal void PickEnd()
        {
            float angle = Random.Range(0f, 2f * Mathf.PI);
            var direction = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
            Vector3 toAim = new Vector3(aim.x - startPoint.x, 0f, aim.z - startPoint.z).normalized;
            if (aimStrength > 0f && toAim != Vector3.zero) direction = Vector3.Lerp(direction, toAim, Mathf.Clamp01(aimStrength)).normalized;
            endPoint = startPoint + direction * (searchLength / 1000f);
        }
    }
}
