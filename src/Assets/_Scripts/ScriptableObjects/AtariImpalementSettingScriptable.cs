/*
 * Tuning values for a minigame, read through the singleton instance. They cover starting lives and
 * a jump power and move speed shared by player and non-player characters.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Atari Impalement Settings", menuName = "Settings/Atari Impalement Game")]
public class AtariImpalementSettingScriptable : SingletonSO<AtariImpalementSettingScriptable>
{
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
