/*
 * Drives a set of noise bars from NoiseSystem callbacks. Decibel changes jitter and ease each
 * bar's fill, and noise changes recolor each bar and its ghost slider handle from the bar's base
 * color through yellow to red. Start assigns the callbacks with plain assignment, which replaces
 * any handlers already set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrototypeNoiseUI : MonoBehaviour
{
    [Serializable]
    public struct NoiseBarSettings
    {
        public Image imageRef;
        public Color originalColor;
        public float intensity;
        public float minRange;
        public float maxRange;

        public Slider ghostBarSlider;
        public Image ghostBarHandle;
    }

    [SerializeField]
    private NoiseBarSettings[] noiseBars;

    [SerializeField]
    private float oscillationFactor;

    void Start()
    {
        if(SingletonMB<NoiseSystem>.Instance)
        {
            SingletonMB<NoiseSystem>.Instance.onDecibelChangeCallback = OnDeciBelTextChange;
            SingletonMB<NoiseSystem>.Instance.onNoiseChangeCallback = OnNoiseTextChange;
        }
    }

    public void OnDeciBelTextChange(float currentDecibel)
    {
        foreach (NoiseBarSettings settings in noiseBars)
        {
            // The jitter is a random value in [minRange, maxRange] scaled by intensity and added
            // to the reading. A reading of exactly 100 ignores the jitter and fills the bar
            // completely.
            float randomVariance = currentDecibel + UnityEngine.Random.Range(settings.minRange, settings.maxRange) * settings.intensity;

            if(currentDecibel == 100f)
            {
                settings.imageRef.fillAmount = 1f;
                continue;
            }

            float normalizedDecibel = randomVariance / 100f;

            // The fill moves toward the target by oscillationFactor × unscaled delta time, so it
            // keeps easing while the time scale is zero.
            settings.imageRef.fillAmount = Mathf.Lerp(settings.imageRef.fillAmount, normalizedDecibel, oscillationFactor * Time.unscaledDeltaTime);
        }
    }

    public void OnNoiseTextChange(float noise)
    {
        foreach (NoiseBarSettings settings in noiseBars)
        {
            Color targetColor = CalculateTargetColor(settings.originalColor, noise);

            settings.ghostBarSlider.value = noise;

            var handleColor = CalculateTargetColor(settings.originalColor, noise);
            settings.ghostBarHandle.color = handleColor;

            settings.imageRef.color = targetColor;
        }
    }

    private Color CalculateTargetColor(Color originalColor, float noise)
    {
        // Example: noise 25 gives a color halfway from the base color to yellow, and noise 75
        // gives a color halfway from yellow to red.
        if (noise <= 50)
        {
            return Color.Lerp(originalColor, Color.yellow, noise / 50);
        }
        else
        {
            return Color.Lerp(Color.yellow, Color.red, (noise - 50) / 50);
        }
    }
}
