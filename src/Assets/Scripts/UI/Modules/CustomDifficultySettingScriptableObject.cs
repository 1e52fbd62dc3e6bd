/*
 * Asset holding one preset of custom difficulty values: animatronic aggression and chances,
 * minigame level, rule toggles, and the allowed hiding spots and noise makers.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CustomDifficultySetting", menuName = "Scriptable Object/Custom Difficulty Setting")]
public class CustomDifficultySettingScriptableObject : ScriptableObject
{
    public GameSave.CustomDifficulties customDifficulty = GameSave.CustomDifficulties.Frightening;
    /// <summary>
    /// Range only clamps the inspector slider; values assigned from code are not limited.
    /// </summary>
    [Range(0, 10)]
    public int springBonnieAggression = 5;
    [Range(0, 10)]
    public int chicaAggression = 5;
    [Range(0, 5)]
    public int purpleBonnieChance = 2;
    [Range(0, 5)]
    public int freddyChance = 1;

    [Range(1, 3)]
    public int minigameDifficulty = 1;

    public bool noiseMakerDurability = false;
    public bool batteryQuality = false;
    public bool permaDeath = false;
    public bool frequentCheckpoints = true;

    public string[] availableHidingSpots;
    public string[] availableNoiseMakers;
}
