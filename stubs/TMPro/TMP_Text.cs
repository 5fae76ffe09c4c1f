// Stand-in for the text plug-in's text base: holds the text, colours, font size, alignment, margins
// and line spacing, and estimates the laid-out size from the text's length and the font size
// (no glyphs are built): an average glyph is half the font size wide, a line 1.2 font sizes high
// plus the line spacing; words wrap at the box's width less the margins.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        const float GlyphWidth = 0.5f, LineHeight = 1.2f;

        string value = "";
        [NonSerialized] string parsedFrom, parsed = "";

        public string text { get => value; set => this.value = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public Material fontSharedMaterial { get; set; }
        public float lineSpacing { get; set; }
        /// Left, top, right, bottom.
        public Vector4 margin { get; set; }

        internal override string shownText => value;

        /// Reads the text into the characters shown (rich-text tags dropped).
        public void ParseInputText() => Parse(value);
        public void ForceMeshUpdate() => ParseInputText();

        string Parse(string s)
        {
            if (s == value && parsedFrom == value) return parsed;
            string plain = Regex.Replace(s, "<[^>]*>", "").Replace("\r", "");
            if (s == value) { parsedFrom = value; parsed = plain; }
            return plain;
        }

        public Vector2 GetPreferredValues() => Measure(value, BoxWidth()) + MarginSize();
        public Vector2 GetPreferredValues(float width, float height) => Measure(value, width - margin.x - margin.z) + MarginSize();
        public Vector2 GetPreferredValues(string text, float width, float height) => Measure(text ?? "", width - margin.x - margin.z) + MarginSize();

        Vector2 MarginSize() => new Vector2(margin.x + margin.z, margin.y + margin.w);

        /// The width inside the box (its rect less the margins); unbounded without a box.
        float BoxWidth()
        {
            float w = rectTransform != null ? rectTransform.rect.width - margin.x - margin.z : 0f;
            return w > 0f ? w : float.PositiveInfinity;
        }

        /// The size the text takes when its words wrap at wrapWidth (not at all when it is not positive).
        Vector2 Measure(string s, float wrapWidth)
        {
            string plain = Parse(s);
            if (plain.Length == 0) return Vector2.zero;
            float glyph = fontSize * GlyphWidth, widest = 0f;
            int lines = 0;
            bool wraps = wrapWidth > 0f;
            foreach (string line in plain.Split('\n'))
            {
                float width = -1f;
                foreach (string word in line.Split(' '))
                {
                    float w = word.Length * glyph;
                    if (width < 0f) width = w;
                    else if (wraps && width + glyph + w > wrapWidth) { widest = Mathf.Max(widest, width); lines++; width = w; }
                    else width += glyph + w;
                }
                widest = Mathf.Max(widest, width);
                lines++;
            }
            return new Vector2(widest, lines * (fontSize * LineHeight + lineSpacing));
        }

        /// Where the laid-out text lies in the rect (local space), placed by the alignment.
        internal Bounds TextBounds()
        {
            Rect r = rectTransform != null ? rectTransform.rect : default;
            float left = r.xMin + margin.x, right = r.xMax - margin.z, bottom = r.yMin + margin.w, top = r.yMax - margin.y;
            Vector2 size = Measure(value, right - left);
            int a = (int)alignment;
            float x = (a & 1) != 0 ? left + size.x * 0.5f : (a & 4) != 0 ? right - size.x * 0.5f : (left + right) * 0.5f;
            float y = (a & 0x100) != 0 ? top - size.y * 0.5f : (a & 0x400) != 0 ? bottom + size.y * 0.5f : (bottom + top) * 0.5f;
            return new Bounds(new Vector3(x, y, 0f), new Vector3(size.x, size.y, 0f));
        }
    }
}
