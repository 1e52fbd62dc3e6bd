// LazyMagic (the maker's own library): LazyHelpers.ArrayHelperMethods, weighted random picks.
using UnityEngine;

namespace LazyMagic.LazyHelpers
{
    public static class ArrayHelperMethods
    {
        // An index drawn with a chance proportional to its weight (negative weights count as zero);
        // uniform when every weight is zero, -1 for an empty array.
        public static int GetRandomIndexByWeight(float[] weights)
        {
            if (weights == null || weights.Length == 0) return -1;
            float total = 0f;
            foreach (float weight in weights) total += Mathf.Max(0f, weight);
            if (total <= 0f) return Random.Range(0, weights.Length);
            float pick = Random.value * total;
            for (int i = 0; i < weights.Length; i++)
            {
                pick -= Mathf.Max(0f, weights[i]);
                if (pick < 0f) return i;
            }
            for (int i = weights.Length - 1; i >= 0; i--)
                if (weights[i] > 0f) return i;
            return weights.Length - 1;
        }
    }
}
