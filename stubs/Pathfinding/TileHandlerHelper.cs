// Stand-in for the A* Pathfinding Project's navmesh tile updater: there are no navmesh cuts, so the
// tiles are refreshed once, on its first frame, and lastUpdateTime says when.
using UnityEngine;

namespace Pathfinding
{
    public class TileHandlerHelper : MonoBehaviour
    {
        public static TileHandlerHelper instance;
        public float lastUpdateTime = -1f;

        void Awake() => instance = this;
        void OnDestroy() { if (instance == this) instance = null; }

        void Update()
        {
            if (lastUpdateTime < 0f) lastUpdateTime = Time.realtimeSinceStartup;
        }
    }
}
