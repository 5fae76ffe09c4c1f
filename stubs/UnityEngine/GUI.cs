// Stand-in for the engine's immediate-mode GUI: holds its colour and matrix; draws nothing, but
// each label and texture drawn (GUI matrix applied) is kept for what the screen shows.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawTexture(Rect position, Texture image) => Drawn(position, null, image);
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) => Drawn(position, null, image);
        public static void Label(Rect position, string text, GUIStyle style) => Drawn(position, text, null);

        static void Drawn(Rect position, string text, Texture image)
        {
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(position.xMin, position.yMin, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(position.xMax, position.yMax, 0f));
            UI.ScreenTexts.GuiDrawn(text, image, new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y)));
        }
    }
}
