using UnityEngine;

/// <summary>
/// Helpers for the objects a prefab builds at run time.
/// </summary>
public static class PrefabBase
{
    /// <summary>
    /// Marks a node static (never moving), and its whole subtree when includeChildren is set.
    /// </summary>
    public static void makeStatic(GameObject node, bool includeChildren)
    {
        if (node == null) return;
        node.isStatic = true;
        if (!includeChildren) return;
        foreach (Transform child in node.transform)
        {
            makeStatic(child.gameObject, true);
        }
    }
}
