// LazyMagic (the maker's own library): LazyHelpers.StringHelperMethods, joining name parts with a separator.
using System.Linq;

namespace LazyMagic.LazyHelpers
{
    public static class StringHelperMethods
    {
        // "A", "B", '_' gives "A_B"; an empty part adds no separator.
        public static string Combine(this string first, string second, char separator) => Combine(separator, first, second);

        public static string Combine(char separator, params string[] parts) =>
            string.Join(separator.ToString(), parts.Where(part => !string.IsNullOrEmpty(part)));
    }
}
