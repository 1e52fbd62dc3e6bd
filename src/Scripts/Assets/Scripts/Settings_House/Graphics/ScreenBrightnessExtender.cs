using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScreenBrightnessExtender : MonoBehaviour
{
    [SerializeField]
    private float sliderMovementValue = 0.0435f;

    [SerializeField]
    private UnityEvent _BrightnessChanged;

    public Slider brightnessSlider;

     public float temporaryBrightness = 0.1f;

    private void Start()
    {
        Load();
    }

    /// <summary>
    /// This function is called when the object becomes enabled and active.
    /// </summary>
    private void OnEnable()
    {
        // Paired with RemoveListener in OnDisable, so slider moves apply live only while this is
        // enabled.
        brightnessSlider.onValueChanged.AddListener(SetBrightness);
    }

    /// <summary>
    /// This function is called when the behaviour becomes disabled or inactive.
    /// </summary>
    private void OnDisable()
    {
        brightnessSlider.onValueChanged.RemoveListener(SetBrightness);
    }

    /// <summary>
    /// Either singleton may be absent. A missing one is skipped.
    /// </summary>
    private void ApplyGlobalEffect()
    {
        if (SingletonSO<GlobalSettingsScriptable>.Instance)
            SingletonSO<GlobalSettingsScriptable>.Instance.SetBrightness(temporaryBrightness);
        if (SingletonMB<ScreenBrightness>.Instance)
            SingletonMB<ScreenBrightness>.Instance.UpdateImagesPublic();
    }

    /// <summary>
    /// Increase value of slider instance
    /// </summary>
    public void IncreaseBrightness(Slider slider)
    {
        slider.value += sliderMovementValue;
    }

    /// <summary>
    /// Decrease value of slider instance
    /// </summary>
    public void DecreaseBrightness( Slider slider)
    {
        slider.value -= sliderMovementValue;
    }

    /// <summary>
    /// Sets the current brightness value
    /// </summary>
    public void SetBrightness(float val)
    {
        // Runs on every slider change. The value is applied but only stored by SaveSettings.
        temporaryBrightness = val;
        ApplyGlobalEffect();
    }

    public void SaveSettings()
    {
        SettingsSave.Current.SetFloat(FNAFSettings.GRAPHICS_KEY + "ScreenBrightness", temporaryBrightness);
        ApplyGlobalEffect();
    }

    public void RevertSettings( float value)
    {
        temporaryBrightness = value;
        // While enabled, setting the slider also calls SetBrightness through the listener.
        brightnessSlider.value = value;
        SaveSettings();
    }

    public void Load()
    {
        // The minimum is lowered before the value is assigned, so saved values down to -0.4 are
        // not clamped by the slider.
        brightnessSlider.minValue = -.4f;
        // Load setting value
        temporaryBrightness =
        SettingsSave.Current.GetFloat(FNAFSettings.GRAPHICS_KEY + "ScreenBrightness", 0.1f);
        brightnessSlider.value = temporaryBrightness;
        // Writes the loaded value straight back and applies it.
        SaveSettings();
    }

    public void ResetDefault()
    {
        // Only moves the slider. temporaryBrightness follows through onValueChanged while enabled.
        brightnessSlider.value = 0.1f;
    }
}
