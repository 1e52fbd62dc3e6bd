/*
 * Maps single uppercase Cyrillic letters, plus the period, backslash and digits, to one Latin
 * letter or symbol each. Unmatched input returns a message string instead of throwing.
 */
namespace ZALRIVAN
{
    using System.Collections.Generic;
    using MoreLinq;
    using UnityEngine;

    public static class UniqueCharactersHelper
    {
        /// <summary>
        /// The letter pairs follow the Russian ЙЦУКЕН rows laid over QWERTY. Keys are whole
        /// strings, so lowercase letters and words never match: "Ж" gives ";" but "ж" gives "No
        /// English found with ж".
        /// </summary>
        private static Dictionary<string, string> CyrillicWords = new()
        {
            { "Й", "Q" },
            { "Ц", "W" },
            { "У", "E" },
            { "К", "R" },
            { "Е", "T" },
            { "Н", "Y" },
            { "Г", "U" },
            { "Ш", "I" },
            { "Щ", "O" },
            { "З", "P" },
            { "Х", "[" },
            { "Ъ", "]" },
            { "Ф", "A" },
            { "Ы", "S" },
            { "В", "D" },
            { "А", "F" },
            { "П", "G" },
            { "Р", "H" },
            { "О", "J" },
            { "Л", "K" },
            { "Д", "L" },
            { "Ж", ";" },
            { "Э", "'" },
            { "Я", "Z" },
            { "Ч", "X" },
            { "С", "C" },
            { "М", "V" },
            { "И", "B" },
            { "Т", "N" },
            { "Ь", "M" },
            { "Б", "," },
            { "Ю", "." },
            { ".", "/" },
            { "\\", "\\" },
            { "Ё", "`" },
            { "1", "1" },
            { "2", "2" },
            { "3", "3" },
            { "4", "4" },
            { "5", "5" },
            { "6", "6" },
            { "7", "7" },
            { "8", "8" },
            { "9", "9" },
            { "0", "0" }
        };

        public static string FromCyrillicToEnglish(string cyrillic)
        {
            // A null argument throws ArgumentNullException from the lookup. Any other miss returns
            // the message text, which callers receive as an ordinary string.
            return CyrillicWords.TryGetValue(cyrillic, out string result) ? result : "No English found with " + cyrillic;
        }
    }
}
