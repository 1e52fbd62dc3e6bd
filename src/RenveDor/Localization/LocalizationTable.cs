// RenveDor.Localization (the maker's own library): the game's translations, one string table per language,
// shipped as the resource "Localization" (src/Resources/Localization.json). A key is the English text itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenveDor.Localization
{
    public class LocalizationTable : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string key;
            public string value;
        }

        [Serializable]
        public class LanguageTable
        {
            public string name;
            public List<Entry> entries = new List<Entry>();
        }

        public List<LanguageTable> languages = new List<LanguageTable>();
    }
}
