/*
 * Tuning values for a minigame, read through the singleton instance. They include three per-level
 * blocks of obstacle spawning, size weights and speed, plus starting lives and a jump power and
 * move speed shared by all characters.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Atari Electrocution Settings", menuName = "Settings/Atari Electrocution Game")]
public class AtariElectrocutionSettingScriptable : SingletonSO<AtariElectrocutionSettingScriptable>
{
    [Serializable]
    public struct LevelInfo
    {
        /// <summary>
        /// Gives weight 1 to each size, speed 1 and a spawn frequency built from 1 and 1. Level1 to
        /// Level3 are not initialised from it here, so a new asset starts them at zero values until
        /// they are edited.
        /// </summary>
        public static LevelInfo CreateDefault() => new LevelInfo()
        {
            SpawnFrequency = new FloatRange(1f, 1f),
            SmallWeight = 1f,
            LargeWeight = 1f,
            MediumWeight = 1f,
            ObstacleSpeed = 1f,
        };
        public FloatRange SpawnFrequency;
        /// <summary>
        /// Small, medium and large each carry their own weight field, set per level.
        /// </summary>
        public float SmallWeight;
        public float MediumWeight;
        public float LargeWeight;
        public float ObstacleSpeed;
    }

    public LevelInfo Level1;

    public LevelInfo Level2;

    public LevelInfo Level3;

    [InspectorName("Starting Life")]
    [Tooltip("The lifepoints that the player will have at the beginning of the game")]
    public int StartingLifePoints = 3;

    [InspectorName("Character Jump")]
    [Tooltip("The jump power of all characters. Both player and non-player")]
    public float CharacterJumpPower = 2f;

    [InspectorName("Character Speed")]
    [Tooltip("The movement speed of all characters. Both player and non-player")]
    public float CharacterMoveSpeed = 1f;
}
