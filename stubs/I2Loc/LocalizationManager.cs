// Stand-in for I2.Loc (I2 Localization): LocalizationManager translates terms into the current language
// from Assets/Resources/I2Languages.csv (header "Key,<Language>,...", then one term per line; fields
// holding commas or quotes are quoted CSV style). A term the file lacks translates to itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static readonly Dictionary<string, string> codes = new Dictionary<string, string>
        {
            { "English", "en" }, { "Russian", "ru" },
        };
        private static List<string> header;
        private static Dictionary<string, List<string>> terms;
        private static string current = "English";

        static LocalizationManager()
        {
            Host.OnReset += () => current = "English";
        }

        public static string CurrentLanguage
        {
            get => current;
            set
            {
                Load();
                if (header.IndexOf(value) > 0)
                {
                    // Setting the language here only changes what later lookups return. I2
                    // Localization also relocalizes its Localize components and raises
                    // OnLocalizeEvent.
                    current = value;
                }
            }
        }

        /// <summary>
        /// Only English and Russian have codes in this table. Any other language picked from the
        /// file's header has no entry here, whereas I2 reads the code from its language source.
        /// </summary>
        public static string CurrentLanguageCode => codes[current];

        public static string GetTermTranslation(string Term)
        {
            Load();
            int column = header.IndexOf(current);
            if (Term != null && terms.TryGetValue(Term, out var row) && column < row.Count && row[column] != "")
            {
                return row[column];
            }
            return Term;
        }

        private static void Load()
        {
            if (terms != null)
            {
                return;
            }
            terms = new Dictionary<string, List<string>>();
            var lines = Resources.Load<TextAsset>("I2Languages").text.Split('\n');
            header = ParseLine(lines[0].TrimEnd('\r'));
            for (int i = 1; i < lines.Length; i++)
            {
                var row = ParseLine(lines[i].TrimEnd('\r'));
                if (row[0] != "")
                {
                    terms[row[0]] = row;
                }
            }
        }

        private static List<string> ParseLine(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append(c);
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
