// Stand-in for the Lean Localization package: phrases come from a plain text file,
// Localization/English.txt next to the program, one "NAME = Text" a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        private static Dictionary<string, string> phrases;

        /// <summary>
        /// The phrase for that name, or null when there is none.
        /// </summary>
        public static string GetTranslationText(string name)
        {
            if (phrases == null)
            {
                Load(Path.Combine(AppContext.BaseDirectory, "Localization", "English.txt"));
            }

            string text;
            if (name != null && phrases.TryGetValue(name, out text))
            {
                return text;
            }
            return null;
        }

        /// <summary>
        /// Stand-in call: (re)loads the phrases from that file; a missing file leaves no phrase.
        /// </summary>
        public static void Load(string path)
        {
            phrases = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                return;
            }

            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf(" = ", StringComparison.Ordinal);
                if (line.Trim().Length == 0 || separator < 0)
                {
                    continue;
                }
                phrases[line.Substring(0, separator)] = line.Substring(separator + 3);
            }
        }
    }
}
