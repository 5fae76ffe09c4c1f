// Stand-in for the A* Pathfinding Project's graph types: nodes, nearest-node queries and their
// constraints, and graph updates.
using UnityEngine;

namespace Pathfinding
{
    public sealed class GraphNode
    {
        internal readonly Vector3 position;
        internal uint Tag;
        internal GraphNode(Vector3 position) => this.position = position;

        /// The connected region the node lies in; the open graph is a single one.
        public uint Area => 1;
    }

    public class NNConstraint
    {
        public int graphMask = -1;
        public bool constrainArea;
        public int area = -1;
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 clampedPosition;
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool modifyTag;
        public int setTag;
        public bool updatePhysics = true;

        public GraphUpdateObject(Bounds b) => bounds = b;
    }
}
