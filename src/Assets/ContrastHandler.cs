/*
 * Drives the contrast of two URP post-processing profiles from a UI slider and stores the slider
 * value in SettingsSave under COLORMODEKEY. The slider holds the working value and
 * CurrentColorContrast the last saved one, so Save copies the slider into it and Revert copies it
 * back. HasAnyChanged turns true on any slider change and false after each save.
 */
using UnityEngine.Rendering;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Rendering.Universal;

public class ContrastHandler : MonoBehaviour
{
    #region VARIABLES
    [field: SerializeField] public float ColorContrastDefaultValue {get; private set;} = .5f;
    [SerializeField] private AnimationCurve contrastValueCurve;
    [SerializeField] private Slider colorContrastSlider;
    public static string COLORMODEKEY = "ColorContrast";
    public bool HasAnyChanged {get; protected set;}
    public float CurrentColorContrast {get; private set;}
    [SerializeField] private VolumeProfile mainCameraVolume;
    [SerializeField] private VolumeProfile menuCameraVolume;
    [SerializeField] private float colorContrastMovementValue = 0.0435f;
    #endregion

    /// <summary>
    /// Awake runs before OnEnable adds the listener, so setting the slider here does not fire
    /// OnColorContrastValueChanged. The method is called by hand to push the stored value into both
    /// profiles, and HasAnyChanged is cleared afterwards because that call sets it.
    /// </summary>
    private void Awake()
    {
        CurrentColorContrast = SettingsSave.Current.GetFloat(COLORMODEKEY, ColorContrastDefaultValue);
        colorContrastSlider.value = CurrentColorContrast;
        OnColorContrastValueChanged(CurrentColorContrast);
        HasAnyChanged = false;
    }

    private void OnEnable()
    {
        colorContrastSlider.onValueChanged.AddListener(OnColorContrastValueChanged);
    }

    private void OnDisable()
    {
        colorContrastSlider.onValueChanged.RemoveListener(OnColorContrastValueChanged);
    }

    private void OnColorContrastValueChanged(float value)
    {
        HasAnyChanged = true;

        if (mainCameraVolume.TryGet(out ColorAdjustments mainCameraColorAdjustments))
        {
            mainCameraColorAdjustments.contrast.value = contrastValueCurve.Evaluate(value);
        }

        if (menuCameraVolume.TryGet(out ColorAdjustments menuCameraColorAdjustments))
        {   
            // The menu profile gets the same curve value plus 5; for example, a curve output of 10
            // gives 10 on the main camera and 15 on the menu camera.
            menuCameraColorAdjustments.contrast.value = contrastValueCurve.Evaluate(value) + 5;
        }
    }

    public void IncreaseColorContrast()
    {
        // The Slider setter clamps to the slider's range and, while this component is enabled,
        // fires onValueChanged, which applies the contrast.
        colorContrastSlider.value += colorContrastMovementValue;
    }

    public void DecreaseColorContrast()
    {
        colorContrastSlider.value -= colorContrastMovementValue;
    }

    public void ToDefault()
    {
        colorContrastSlider.value = CurrentColorContrast = ColorContrastDefaultValue;
        OnColorContrastValueChanged(colorContrastSlider.value);
        Save();
    }

    public void Save()
    {
        SettingsSave.Current.SetFloat(COLORMODEKEY, CurrentColorContrast = colorContrastSlider.value);
        HasAnyChanged = false;
    }

    public void Revert()
    {
        colorContrastSlider.value = CurrentColorContrast;
        Save();
    }
}
