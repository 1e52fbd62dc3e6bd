/*
 * Static entry points that forward to the NoiseSystem singleton through null-conditional calls, so
 * each does nothing when NoiseSystem.Instance is null.
 */
using UnityEngine;

public class NoiseSystemCommands : MonoBehaviour
{
    public static void SetNoiseFactor(float factor) => NoiseSystem.Instance?.SetNoiseFactor(factor);
    public static void IgnoreHUDNoiseFactor(bool flag) => NoiseSystem.Instance?.IgnoreHUDNoiseFactor(flag);
    public static void AddNoise(float noiseValue) => NoiseSystem.Instance?.AddNoise(noiseValue);
    public static void AddCustomNoise(float noiseValue) => NoiseSystem.Instance?.AddCustomNoise(noiseValue);
    /// <summary>
    /// Converts bars to noise units: 3 bars times about 8.33 gives 25.
    /// </summary>
    public static void AddBarNoise(float noiseValue) => NoiseSystem.Instance?.AddNoise(noiseValue * NoiseSystem.NOISE_PER_BAR);
    public static void AddWeakNoise(float noiseValue) => NoiseSystem.Instance?.AddWeakNoise(noiseValue);
    /// <summary>
    /// Passes the value straight to the decibel meter, without the ten-fold scaling the AddNoise
    /// paths apply.
    /// </summary>
    public static void AddDecibel(float noiseValue) => NoiseSystem.Instance?.HandleDecibelLevel(noiseValue);
    public static void SetProcess(bool flag) => NoiseSystem.Instance?.SetProcess(flag);
    /// <summary>
    /// Only feeds the HUD listeners; the next processed Update reports the real NoiseLevel again.
    /// </summary>
    public static void DisplayNoise(float noiseValue) => NoiseSystem.Instance?.onNoiseChangeCallback?.Invoke(noiseValue);
    public static void RemoveVignette() { }
    public static void UseVignette(bool flag) => NoiseSystem.Instance?.UseVignette(flag);
    public static void ClearNoise() => NoiseSystem.Instance?.ClearNoise();
    public static void PurifyNoise() => NoiseSystem.Instance?.BonniePurified();

    public static void TriggerAlertSFX() => NoiseSystem.Instance?.LureWithMusic();
}
