// Stand-in for I2 Localization's right-to-left line fixer: turns a logical-order line holding
// Arabic or Hebrew into the order a left-to-right renderer must draw it in (left-to-right runs such
// as numbers and Latin words keep their own order), drops Arabic diacritics unless asked to show
// them, and can write digits as Arabic-Indic ones. Letters are not reshaped into joined forms.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace I2.Loc
{
    public static class RTLFixerTool
    {
        public static bool showTashkeel = true;
        public static bool useHinduNumbers = false;

        // Digits (also Arabic-Indic ones) read left to right.
        static bool IsRtl(char c) => !char.IsDigit(c) && (c >= '\u0590' && c <= '\u08FF' || c >= '\uFB1D' && c <= '\uFEFC');
        static bool IsTashkeel(char c) => c >= '\u064B' && c <= '\u065F' || c == '\u0670';
        static bool IsLtr(char c) => !IsRtl(c) && char.IsLetterOrDigit(c);

        public static string FixLine(string line)
        {
            if (string.IsNullOrEmpty(line) || !line.Any(IsRtl)) return line;
            var sb = new StringBuilder();
            foreach (char c in line)
            {
                if (!showTashkeel && IsTashkeel(c)) continue;
                sb.Append(useHinduNumbers && c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
            }
            // Splits into left-to-right runs (with the spaces and marks between their words) and the
            // rest, then reverses the order of the runs and the characters of the right-to-left ones.
            string text = sb.ToString();
            var runs = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                int start = i;
                if (IsLtr(text[i]))
                {
                    int end = i;
                    while (i < text.Length && !IsRtl(text[i])) { if (IsLtr(text[i])) end = i; i++; }
                    i = end + 1;
                    runs.Add(text.Substring(start, i - start));
                }
                else
                {
                    while (i < text.Length && !IsLtr(text[i])) i++;
                    runs.Add(new string(text.Substring(start, i - start).Reverse().ToArray()));
                }
            }
            runs.Reverse();
            return string.Concat(runs);
        }
    }
}
