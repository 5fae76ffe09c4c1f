// Stand-in for the A* Pathfinding Project's scene object: one open graph with no obstacles, made of
// cubic cells (nodes) of one world unit, all in one area. Graph updates set node tags; paths are
// straight lines and fail where they cross a cell whose tag the seeker may not traverse.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    internal const float CellSize = 1f;
    readonly Dictionary<(int, int, int), GraphNode> nodes = new Dictionary<(int, int, int), GraphNode>();
    readonly List<GraphUpdateObject> queued = new List<GraphUpdateObject>();
    readonly List<GraphUpdateObject> applied = new List<GraphUpdateObject>();

    void Awake() => active = this;
    void OnDestroy() { if (active == this) active = null; }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        FlushGraphUpdates();
        GraphNode node = NodeAt(position);
        // Every graph of the mask is the same open space, so only an empty mask or another area fails.
        if (constraint != null && (constraint.graphMask == 0 || constraint.constrainArea && constraint.area != node.Area)) node = null;
        return new NNInfo { node = node, clampedPosition = position };
    }

    public void UpdateGraphs(GraphUpdateObject update) => queued.Add(update);

    public void FlushGraphUpdates()
    {
        foreach (GraphUpdateObject u in queued)
        {
            if (!u.modifyTag) continue;
            applied.Add(u);
            foreach (GraphNode n in nodes.Values)
                if (u.bounds.Contains(n.position)) n.Tag = (uint)u.setTag;
        }
        queued.Clear();
    }

    GraphNode NodeAt(Vector3 p)
    {
        var key = (Mathf.FloorToInt(p.x / CellSize), Mathf.FloorToInt(p.y / CellSize), Mathf.FloorToInt(p.z / CellSize));
        if (nodes.TryGetValue(key, out GraphNode node)) return node;
        node = new GraphNode(new Vector3((key.Item1 + 0.5f) * CellSize, (key.Item2 + 0.5f) * CellSize, (key.Item3 + 0.5f) * CellSize));
        foreach (GraphUpdateObject u in applied)
            if (u.bounds.Contains(node.position)) node.Tag = (uint)u.setTag;
        return nodes[key] = node;
    }

    /// Answers a path request: a straight line from its start to its end.
    internal void Calculate(ABPath path, int graphMask, int traversableTags)
    {
        FlushGraphUpdates();
        if (path is RandomPath random) random.PickEnd();
        path.vectorPath.Clear();
        if (graphMask == 0) { path.error = true; return; }
        path.startNode = NodeAt(path.startPoint);
        path.endNode = NodeAt(path.endPoint);
        float length = Vector3.Distance(path.startPoint, path.endPoint);
        int steps = Mathf.CeilToInt(length / (CellSize / 2f));
        for (int i = 0; i <= steps && !path.error; i++)
        {
            GraphNode n = NodeAt(Vector3.Lerp(path.startPoint, path.endPoint, steps == 0 ? 0f : (float)i / steps));
            if ((traversableTags & (1 << (int)n.Tag)) == 0) path.error = true;
        }
        if (!path.error) { path.vectorPath.Add(path.startPoint); path.vectorPath.Add(path.endPoint); }
    }
}
