// LazyMagic (the maker's own library): LazyClasses.LazyColor, named colors that UnityEngine.Color lacks.
using UnityEngine;

namespace LazyMagic.LazyClasses
{
    public static class LazyColor
    {
        public static Color orange => new Color(1f, 0.5f, 0f, 1f);
    }
}
