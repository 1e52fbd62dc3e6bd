// The Nox framework (NoxLibrary): picks and searches on collections.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NoxLibrary
{
    public static class CollectionExtensions
    {
        // The element that a value in [0, 1) falls on when the elements share that range equally; default when empty.
        public static T Random<T>(this IEnumerable<T> source, float value)
        {
            var items = source as IList<T> ?? source.ToList();
            if (items.Count == 0) return default;
            int index = (int)(value * items.Count);
            return items[index < 0 ? 0 : index >= items.Count ? items.Count - 1 : index];
        }

        // The element that a value in [0, 1) falls on when each element's share is its weight; uniform when all weigh zero.
        public static T WeightedRandom<T>(this IEnumerable<T> source, Func<T, float> weight, float value)
        {
            var items = source.ToList();
            if (items.Count == 0) return default;
            var weights = items.Select(item => Math.Max(0f, weight(item))).ToList();
            float total = weights.Sum();
            if (total <= 0f) return items.Random(value);
            float pick = value * total;
            for (int i = 0; i < items.Count; i++)
            {
                pick -= weights[i];
                if (pick < 0f) return items[i];
            }
            return items[weights.FindLastIndex(w => w > 0f)];
        }

        // The first index from startIndex on whose element matches, as List.FindIndex.
        public static bool TryFindIndex<T>(this IList<T> list, int startIndex, Func<T, bool> match, out int index)
        {
            for (index = Math.Max(0, startIndex); list != null && index < list.Count; index++)
                if (match(list[index])) return true;
            index = -1;
            return false;
        }

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        // True when there is no element.
        public static bool Empty<T>(this IEnumerable<T> source) => !source.Any();

        public static IEnumerable<string> SelectToString<T>(this IEnumerable<T> source) => source.Select(item => item?.ToString());
    }
}
