/*
 * Converts playable locations between enum values, display names and three-letter codes, and
 * clamps an int into a location. Most lookups fail softly: an unknown code falls back to the
 * input, to OswaldsHouse, or to "DEFAULT". AsString is the exception, because it indexes the
 * dictionary directly.
 */
namespace ZALRIVAN
{
	using System.Collections.Generic;
	using UnityEngine;

	public static class LocationConstants
	{
		public static readonly Dictionary<PlayableLocation, string> StringsCollection = new()
        {
            { PlayableLocation.OswaldsHouse, "Oswald's House" },
            { PlayableLocation.Pizzeria, "Pizzeria" },
            { PlayableLocation.School, "School" },
            { PlayableLocation.ClosedMill, "The Mill" },
            { PlayableLocation.Library, "Library" },
            { PlayableLocation.TownSquare, "Town Square" }
        };

        /// <summary>
        /// This is the inverse of ShortStringsCollection. A new location needs matching entries
        /// here, there and in StringsCollection for the conversions to round-trip.
        /// </summary>
        public static readonly Dictionary<string, PlayableLocation> ShortStringsCollectionToEnum = new()
        {
            { "OSH", PlayableLocation.OswaldsHouse },
            { "PIZ", PlayableLocation.Pizzeria },
            { "SCH", PlayableLocation.School },
            { "CML", PlayableLocation.ClosedMill },
            { "LIB", PlayableLocation.Library },
            { "TSQ", PlayableLocation.TownSquare }
        };

        public static readonly Dictionary<PlayableLocation, string> ShortStringsCollection = new()
        {
            { PlayableLocation.OswaldsHouse, "OSH" },
            { PlayableLocation.Pizzeria, "PIZ" },
            { PlayableLocation.School, "SCH" },
            { PlayableLocation.ClosedMill, "CML" },
            { PlayableLocation.Library, "LIB" },
            { PlayableLocation.TownSquare, "TSQ" }
        };

        /// <summary>
        /// Indexer lookup, so a location absent from StringsCollection throws KeyNotFoundException.
        /// </summary>
        public static string AsString(this PlayableLocation _e) => StringsCollection[_e];

        /// <summary>
        /// Converts 3-letter string identifier into full name.
        /// </summary>
        /// <param name="shortStr">Short value.</param>
        /// <returns>Full value, or the short value on failure.</returns>
        public static string ShortStringToComplete(string shortStr)
        {
            // Two-step lookup through the enum: "PIZ" gives Pizzeria and then "Pizzeria". An
            // unknown or differently cased code, such as "piz", comes back unchanged, and a null
            // code throws ArgumentNullException.
            if (!ShortStringsCollectionToEnum.TryGetValue(shortStr, out PlayableLocation playable))
                return shortStr;

            return StringsCollection.TryGetValue(playable, out string fullName) ? fullName : shortStr;
        }

        public static string PlayableToShort(PlayableLocation playable)
        {
            return ShortStringsCollection.TryGetValue(playable, out string value) ? value : "DEFAULT";
        }

        /// <summary>
        /// Converts 3-letter string identifier into playable location. Uses default coding if failure occurs.
        /// </summary>
        /// <param name="shortStr">Short value, of 3 letters.</param>
        /// <returns>Found Playable location, or the default location in case of failure.</returns>
        public static PlayableLocation ShortStringToPlayable(string shortStr)
        {
            // An unknown code maps to OswaldsHouse, so a typo cannot be told apart from a real
            // "OSH".
            return ShortStringsCollectionToEnum.TryGetValue(shortStr, out PlayableLocation playable) ? playable : PlayableLocation.OswaldsHouse;
        }

        /// <summary>
        /// Clamps to 0 through Count - 1 of StringsCollection's six entries before the cast, so 9
        /// becomes 5 and -3 becomes 0.
        /// </summary>
        public static PlayableLocation AsPlayableLocation(this int _e) => (PlayableLocation)Mathf.Clamp(_e, 0, StringsCollection.Count - 1);
	}
}
