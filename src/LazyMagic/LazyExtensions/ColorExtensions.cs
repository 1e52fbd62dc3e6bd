// LazyMagic (the maker's own library): LazyExtensions for Color.
using UnityEngine;

namespace LazyMagic.LazyExtensions
{
    public static class ColorExtensions
    {
        // The same color with another alpha.
        public static Color SetAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);
    }
}
