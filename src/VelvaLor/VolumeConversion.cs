// VelvaLor's MathHelpers (the maker's own library): VolumeConversion, between a linear volume (0..1, as sliders
// show it) and the decibels of an audio mixer, whose floor is -80 dB (silence).
using UnityEngine;

public static class VolumeConversion
{
    const float SilenceDecibels = -80f;

    public static float LinearToDecibel(float linear) => linear <= 0f ? SilenceDecibels : Mathf.Max(SilenceDecibels, 20f * Mathf.Log10(linear));

    public static float DecibelToLinear(float decibels) => decibels <= SilenceDecibels ? 0f : Mathf.Pow(10f, decibels / 20f);
}
