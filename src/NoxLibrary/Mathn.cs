// The Nox framework (NoxLibrary): Mathn, small number helpers beside Mathf.
using System.Collections;
using UnityEngine;

namespace NoxLibrary
{
    public static class Mathn
    {
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static int RoundToInt(float value) => Mathf.RoundToInt(value);

        // True when min <= value <= max.
        public static bool Within(int value, int min, int max) => value >= min && value <= max;

        // True when the index points at an element of the collection.
        public static bool IsIndexOf(this int index, ICollection collection) => collection != null && index >= 0 && index < collection.Count;

        // The value, raised to the minimum when below it.
        public static float AtLeast(this float value, float min) => value < min ? min : value;
    }
}
