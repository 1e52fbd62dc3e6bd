// LazyMagic (the maker's own library): LazyClasses.RangeHelper, tests on the game's FloatRange.
namespace LazyMagic.LazyClasses
{
    public static class RangeHelper
    {
        // True when the value lies between the range's Min and Max, both included.
        public static bool Contains(FloatRange range, float value) => value >= range.Min && value <= range.Max;
    }
}
