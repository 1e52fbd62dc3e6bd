/*
 * Tuning values for a minigame, read through the singleton instance. They cover starting and
 * maximum life, life restored by food, extra decay while mobs laugh, and a move speed shared by
 * all characters.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Atari Starvation Settings", menuName = "Settings/Atari Starvation Game")]
public class AtariStarvationSettingScriptable : SingletonSO<AtariStarvationSettingScriptable>
{
    [InspectorName("Starting Life")]
    [Tooltip("The lifepoints that the player will have at the beginning of the game")]
    public float StartingLifePoints = 600;

    [InspectorName("Max Life")]
    [Tooltip("The maximum allowed lifepoints that the player can have")]
    public float MaxLifePoints = 1000;

    [InspectorName("Life Recovery")]
    [Tooltip("The amount of life in percent of max life recovered from eating food")]
    public float LifeRecoveryFromFoodByPercentage = .1f;

    [InspectorName("Additional Decay By Mobs")]
    [Tooltip("The amount of additional speed of life decay when laughed at by mobs")]
    public float MobLifeDrainAdditionalPercent = .1f;

    [InspectorName("Character Speed")]
    [Tooltip("The movement speed of all characters. Both player and non-player")]
    public float CharacterMoveSpeed = 1f;
}
