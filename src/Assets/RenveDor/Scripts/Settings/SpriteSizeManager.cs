/*
 * Lets the player set sprite size with a slider whose 0–1 value is mapped into
 * minSpriteSize–maxSpriteSize; with the defaults, 0.5 maps to 0.2. Moving the slider previews the
 * size at once through SpriteSizeLoader.Instance, so a loader must have run Awake first. Only Save
 * stores the value in SettingsSave under SaveName and raises OnSpriteSizeChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteSizeManager : MonoBehaviour
{
    public const string SaveName = "SPRITESIZE";
    public Slider spriteSizeSlider;

    public static float initialSpriteSize = 0.15f;
    public float minSpriteSize = 0.15f;
    public float maxSpriteSize = 0.25f;
    public float SpriteSize;

    [SerializeField]
    private float sliderMovementValue = 0.0435f;

    public bool HasAnyChanged { get; private set; }

    void Start()
    {
        LoadSettings();
        float cachedSize = Mathf.Clamp(SpriteSize, minSpriteSize, maxSpriteSize);

        spriteSizeSlider.value = Mathf.InverseLerp(minSpriteSize, maxSpriteSize, cachedSize);
        AdjustSpriteSize(cachedSize);

        // The listener is attached after the initial slider setup, so loading does not mark the
        // settings as changed.
        spriteSizeSlider.onValueChanged.AddListener(OnSliderValueChanged);
    }

    void OnDestroy()
    {
        spriteSizeSlider.onValueChanged.RemoveListener(OnSliderValueChanged);
    }

    private void OnSliderValueChanged(float value)
    {
        AdjustSpriteSize(LerpValue(value));
        HasAnyChanged = true;
    }

    public void IncreaseSpriteSize(Slider slider)
    {
        slider.value += sliderMovementValue;
    }

    public void DecreaseSpriteSize(Slider slider)
    {
        slider.value -= sliderMovementValue;
    }

    /// <summary>
    /// Raised only from Save, with the size mapped from the slider.
    /// </summary>
    public static event System.Action<float> OnSpriteSizeChanged;
    public void AdjustSpriteSize(float newSize)
    {
        SpriteSizeLoader.Instance.AdjustSpriteSize(newSize);
        SpriteSize = newSize;
    }

    public void LoadSettings()
    {
        SpriteSize = SettingsSave.Current.GetFloat(SaveName, initialSpriteSize);
        spriteSizeSlider.value = InverseValue(SpriteSize);
        HasAnyChanged = false;
    }

    public void Save()
    {
        // Reads the slider rather than SpriteSize, so the saved size is whatever the slider
        // currently shows.
        float value = LerpValue(spriteSizeSlider.value);
        OnSpriteSizeChanged?.Invoke(value);

        SettingsSave.Current.SetFloat(SaveName, value);
        HasAnyChanged = false;
    }

    /// <summary>
    /// Setting the slider fires the handler to preview the size, and Save then stores it at once.
    /// </summary>
    public void ToDefault()
    {
        spriteSizeSlider.value = InverseValue(initialSpriteSize);
        Save();
    }

    float LerpValue(float value)
    {
        return Mathf.Lerp(minSpriteSize, maxSpriteSize, value);
    }

    float InverseValue(float value)
    {
        return Mathf.InverseLerp(minSpriteSize, maxSpriteSize, value);
    }
}
