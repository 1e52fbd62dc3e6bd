/*
 * Per-difficulty multipliers: Hard scales durations by 0.85 and power by 1.24, and Normal leaves
 * both at 1. Indexing a difficulty that has no entry throws KeyNotFoundException.
 */
namespace ZALRIVAN
{
	using System.Collections.Generic;
	using UnityEngine;

	public static class DifficultyConstants
    {
    	public static readonly Dictionary<AdventureDifficulty, float> DurationScale = new()
        {
            { AdventureDifficulty.Normal, 1f },
            { AdventureDifficulty.Hard, 0.85f }
        };

        public static readonly Dictionary<AdventureDifficulty, float> PowerScale = new()
        {
            { AdventureDifficulty.Normal, 1f },
            { AdventureDifficulty.Hard, 1.24f }
        };
    }
}
