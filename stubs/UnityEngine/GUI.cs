// Stand-in for the engine's immediate-mode GUI: holds its colour and matrix; textures draw nothing,
// and each label is reported (text and screen rectangle, GUI matrix applied) to whoever listens.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        internal static event Action<string, Rect> Labelled;

        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (Labelled == null || string.IsNullOrEmpty(text)) return;
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(position.xMin, position.yMin, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(position.xMax, position.yMax, 0f));
            Labelled(text, new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y)));
        }
    }
}
