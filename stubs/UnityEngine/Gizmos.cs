// Stand-in for the engine's Gizmos: editor-only scene markers; there is no editor, so nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
