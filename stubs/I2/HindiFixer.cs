// Stand-in for I2 Localization's Hindi fixer: puts the short-i vowel sign (written after its
// consonant cluster) before the cluster, for a renderer that draws characters in stored order.
using System.Text;

namespace I2.Loc
{
    public static class HindiFixer
    {
        const char ShortI = '\u093F', Virama = '\u094D';

        static bool IsConsonant(char c) => c >= '\u0915' && c <= '\u0939' || c >= '\u0958' && c <= '\u095F';

        public static string Fix(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf(ShortI) < 0) return text;
            var sb = new StringBuilder(text);
            for (int i = 1; i < sb.Length; i++)
            {
                if (sb[i] != ShortI || !IsConsonant(sb[i - 1])) continue;
                // The cluster starts at the first consonant of a chain joined by viramas.
                int start = i - 1;
                while (start >= 2 && sb[start - 1] == Virama && IsConsonant(sb[start - 2])) start -= 2;
                sb.Remove(i, 1);
                sb.Insert(start, ShortI);
            }
            return sb.ToString();
        }
    }
}
