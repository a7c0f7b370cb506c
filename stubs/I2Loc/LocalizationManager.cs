// Stand-in for I2 Localization's LocalizationManager: reads the terms file that ships in the game's
// Resources ("I2Languages": {"languages": [...], "terms": {"TERM": {"English": "...", ...}}}) and
// keeps the current language across starts in PlayerPrefs.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string TermsResource = "I2Languages";
        private const string LanguagePrefsKey = "I2 Language";

        private static bool loaded;
        private static List<string> languages = new List<string>();
        private static Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The language chosen last (kept in PlayerPrefs), else the first in the terms file; "" when
        /// the file has none. Setting a language the file does not have changes nothing.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                string language = PlayerPrefs.GetString(LanguagePrefsKey, string.Empty);
                if (languages.Contains(language))
                {
                    return language;
                }
                return languages.Count > 0 ? languages[0] : string.Empty;
            }
            set
            {
                if (HasLanguage(value))
                {
                    PlayerPrefs.SetString(LanguagePrefsKey, value);
                }
            }
        }

        public static bool HasLanguage(string language)
        {
            Load();
            return language != null && languages.Contains(language);
        }

        /// <summary>The term's text in the current language, or the term itself when it has none.</summary>
        internal static string Translate(string term)
        {
            Load();
            Dictionary<string, string> texts;
            string text;
            if (term != null && terms.TryGetValue(term, out texts) && texts.TryGetValue(CurrentLanguage, out text))
            {
                return text;
            }
            return term;
        }

        /// <summary>Reads the terms file once it can be found; until then there are no languages.</summary>
        private static void Load()
        {
            if (loaded)
            {
                return;
            }
            TextAsset asset = Resources.Load<TextAsset>(TermsResource);
            if (asset == null)
            {
                return;
            }
            languages.Clear();
            terms.Clear();
            using (JsonDocument document = JsonDocument.Parse(asset.text))
            {
                JsonElement root = document.RootElement;
                foreach (JsonElement language in root.GetProperty("languages").EnumerateArray())
                {
                    languages.Add(language.GetString());
                }
                foreach (JsonProperty term in root.GetProperty("terms").EnumerateObject())
                {
                    Dictionary<string, string> texts = new Dictionary<string, string>();
                    foreach (JsonProperty text in term.Value.EnumerateObject())
                    {
                        texts[text.Name] = text.Value.GetString();
                    }
                    terms[term.Name] = texts;
                }
            }
            loaded = true;
        }
    }
}
