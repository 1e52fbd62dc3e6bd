/*
 * Reads the float for the current difficulty from a per-difficulty table, and computes a linearly
 * scaled difficulty value.
 */
using System.Collections.Generic;

public static class DifficultyHelper
{
    public static float DifficultyValue(this Dictionary<AdventureDifficulty, float> scale)
    {
        // If the current difficulty has no entry, v keeps its default, so the method returns 0f
        // instead of throwing.
        scale.TryGetValue(FNAFSettings.CurrentDifficulty(), out float v);
        return v;
    }

    public static float GetDifficultyMultiplier(float difficultyMultiplier, float baseValue, float multiplier)
    {
        // For example, base 2, difficulty 1.5 and multiplier 2 give 2 + 1.5 * 2 = 5.
        return baseValue + difficultyMultiplier * multiplier;
    }
}
