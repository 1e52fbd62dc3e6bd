/*
 * Tuning values for a minigame, read through the singleton instance: starting lives, a movement
 * speed shared by player and non-player characters, spike speed and a spike spawn-rate range, all
 * editable in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Atari Decapitation Settings", menuName = "Settings/Atari Decapitation Game")]
public class AtariDecapitationSettingScriptable : SingletonSO<AtariDecapitationSettingScriptable>
{
    [InspectorName("Starting Life")]
    [Tooltip("The lifepoints that the player will have at the beginning of the game")]
    public int StartingLifePoints = 3;

    [InspectorName("Character Speed")]
    [Tooltip("The movement speed of all characters. Both player and non-player")]
    public float CharacterMoveSpeed = 1f;

    [InspectorName("Spike Speed")]
    [Tooltip("The speed of spikes")]
    public float SpikeSpeed = 2f;

    [InspectorName("Spike Spawn Rate")]
    [Tooltip("The spawning rate of the spikes")]
    public FloatRange SpikeSpawnRate = new FloatRange(1f, 1f);
}
