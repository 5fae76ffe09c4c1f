// Stand-in for the I2 Localization runtime: loads the game's terms table (shipped beside the program)
// and looks terms up in the current language, which can be switched among the table's languages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// The terms table, relative to the program's folder; the game's build copies it there.
        public const string TermsFile = "I2/Loc/Terms.csv";

        public static List<LanguageSource> Sources = new List<LanguageSource>();
        static string current;

        public static string CurrentLanguage
        {
            get
            {
                if (current == null)
                {
                    if (Sources.Count == 0) UpdateSources();
                    // Starts in the system's language when the terms have it, else in the first one.
                    List<string> languages = GetAllLanguages();
                    string system = Application.systemLanguage.ToString();
                    current = languages.Contains(system) ? system : languages.FirstOrDefault() ?? string.Empty;
                }
                return current;
            }
            set
            {
                // A language the terms do not have leaves the current one unchanged.
                if (value != null && HasLanguage(value)) current = value;
            }
        }

        /// A new start: the language is chosen again on first use.
        internal static void Reset() => current = null;

        public static void UpdateSources()
        {
            Sources.Clear();
            string path = Path.Combine(AppContext.BaseDirectory, TermsFile);
            if (File.Exists(path)) Sources.Add(LanguageSource.Read(File.ReadAllText(path)));
            else Debug.LogWarning("Localization: no terms table at " + path);
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            if (Sources.Count == 0) UpdateSources();
            return Sources.SelectMany(s => s.Languages).Distinct().ToList();
        }

        public static bool HasLanguage(string Language) => GetAllLanguages().Contains(Language);

        /// The term's text in the current language, or in the first language where the current one
        /// has none; null when no source has the term.
        public static string GetTranslation(string Term)
        {
            string language = CurrentLanguage;
            foreach (LanguageSource source in Sources)
            {
                if (Term == null || !source.Terms.TryGetValue(Term, out string[] texts)) continue;
                int column = source.Languages.IndexOf(language);
                string text = column >= 0 ? texts[column] : string.Empty;
                return text.Length > 0 ? text : texts[0];
            }
            return null;
        }
    }

    /// One terms table: a header row (the word "Key", then the language names), then a row a term.
    public class LanguageSource
    {
        public List<string> Languages = new List<string>();
        public Dictionary<string, string[]> Terms = new Dictionary<string, string[]>();

        public static LanguageSource Read(string csv)
        {
            var source = new LanguageSource();
            List<List<string>> rows = ParseCsv(csv);
            if (rows.Count == 0) return source;
            source.Languages = rows[0].Skip(1).ToList();
            foreach (List<string> row in rows.Skip(1))
            {
                if (row.Count == 0 || row[0].Length == 0) continue;
                var texts = new string[source.Languages.Count];
                for (int i = 0; i < texts.Length; i++) texts[i] = i + 1 < row.Count ? row[i + 1] : string.Empty;
                source.Terms[row[0]] = texts;
            }
            return source;
        }

        // Comma-separated fields; a quoted field may hold commas, line breaks and doubled quotes.
        static List<List<string>> ParseCsv(string csv)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < csv.Length && csv[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') { quoted = true; any = true; }
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>(); field.Clear(); any = false;
                }
                else { field.Append(c); any = true; }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
