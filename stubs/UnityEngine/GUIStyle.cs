// Stand-in for the engine's GUIStyle: a text style held as set; a text's size is estimated from its
// length and the font size (no font is measured).
namespace UnityEngine
{
    [System.Serializable]
    public class GUIStyle
    {
        const int DefaultFontSize = 13;

        public TextAnchor alignment { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        /// Half the font size per character across the longest line, 1.2 font sizes per line down.
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : DefaultFontSize;
            string[] lines = (content?.text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
            return new Vector2(longest * size * 0.5f, lines.Length * size * 1.2f);
        }
    }
}
