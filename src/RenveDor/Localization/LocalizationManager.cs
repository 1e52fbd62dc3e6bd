// RenveDor.Localization (the maker's own library): LocalizationManager, the current language and the lookup of
// a text's translation in the LocalizationTable resource; a text with no translation stays as it is.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenveDor.Localization
{
    public static class LocalizationManager
    {
        const string TableResource = "Localization";
        const string DefaultLanguage = "English";

        static string s_Language;
        static Dictionary<string, string> s_Strings;
        static LocalizationTable s_StringsTable;
        static string s_StringsLanguage;

        // Raised after the language has changed, for texts to localize again.
        public static event Action LANGUAGE_CHANGED_EVENT;

        // The languages by their own names ("English", "日本語"…), in the settings' order.
        public static List<string> Languages
        {
            get
            {
                var names = new List<string>();
                var table = Table;
                if (table != null)
                    foreach (var language in table.languages) names.Add(language.name);
                if (names.Count == 0) names.Add(DefaultLanguage);
                return names;
            }
        }

        public static string Language => s_Language ?? (s_Language = Languages[0]);

        // The text in the current language.
        public static string Get(string key)
        {
            if (key == null) return null;
            return Strings.TryGetValue(key, out string value) && !string.IsNullOrEmpty(value) ? value : key;
        }

        // Switches to a language of the list (others are ignored) and raises LANGUAGE_CHANGED_EVENT; run as a coroutine.
        public static IEnumerator SetLanguage(string language)
        {
            if (!Languages.Contains(language)) yield break;
            s_Language = language;
            LANGUAGE_CHANGED_EVENT?.Invoke();
        }

        // The table is looked up each time (Resources keeps it once loaded); the strings follow table and language.
        static LocalizationTable Table => Resources.Load<LocalizationTable>(TableResource);

        static Dictionary<string, string> Strings
        {
            get
            {
                var table = Table;
                if (s_Strings != null && ReferenceEquals(table, s_StringsTable) && s_StringsLanguage == Language) return s_Strings;
                s_Strings = new Dictionary<string, string>();
                s_StringsTable = table;
                s_StringsLanguage = Language;
                if (table != null)
                    foreach (var language in table.languages)
                        if (language.name == Language)
                            foreach (var entry in language.entries) s_Strings[entry.key] = entry.value;
                return s_Strings;
            }
        }
    }
}
