using UnityEngine;

/// <summary>
/// Helpers for the objects a prefab builds at run time.
/// </summary>
public static class PrefabBase
{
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
