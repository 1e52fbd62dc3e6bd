/*
 * Runs the font settings menu, with sliders for text size and for character, line and word
 * spacing, plus a font-style toggle. Each slider's normalized 0–1 value is mapped with Lerp into
 * its configured range, pushed into FontLoader's Instance and written into a FontSettings object,
 * and the change is flagged in hasAnyChanged. Nothing reaches disk until SaveSettings writes that
 * object to fontSettings.json, the same file FontLoader reads. Start attaches the listeners before
 * LoadSettings, so setting the slider positions there sends the loaded values through the same
 * handlers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.IO;
using NoxLibrary;

public class FontManager : MonoBehaviour
{
    public Slider textSizeSlider;
    public Slider textSpacingSlider;
    public Slider lineSpacingSlider;
    public Slider wordSpacingSlider;
    public TextMeshProUGUI fontStyleText;

    /// <summary>
    /// The size bounds are multipliers on each text's authored size: 0.5 to 1.5, starting at 1.
    /// </summary>
    public float initialTextSize = 1f;
    public float minTextSizeMult = 0.5f;
    public float maxTextSizeMult = 1.5f;
    public float minTextSpacing;
    public float maxTextSpacing;
    public float minLineSpacing;
    public float maxLineSpacing = 60f;
    public float minWordSpacing;
    public float maxWordSpacing = 60f;

    [SerializeField]
    private float sliderMovementValue = 0.0435f;
    /// <summary>
    /// Awake keeps the first instance and destroys later copies. The kept one survives scene loads.
    /// </summary>
    private static FontManager _instance;

    /// <summary>
    /// Subscribers receive the size multiplier, not a point size.
    /// </summary>
    public static event System.Action<float> OnTextSizeChanged;
    public bool HasAnyChanged => hasAnyChanged;
    public const string SaveFileName = "fontSettings.json";
    private string filePath;
    private FontSettings fontSettings;
    private bool hasAnyChanged;
    private bool saveExist;

    public static FontManager Instance => _instance;

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        filePath = Application.persistentDataPath + "/" + SaveFileName;
    }

    void Start()
    {
        textSizeSlider.onValueChanged.AddListener(OnTextSizeSliderValueChanged);
        textSpacingSlider.onValueChanged.AddListener(OnTextSpacingSliderValueChanged);
        lineSpacingSlider.onValueChanged.AddListener(OnLineSpacingSliderValueChanged);
        wordSpacingSlider.onValueChanged.AddListener(OnWordSpacingSliderValueChanged);

        LoadSettings();
    }

    void OnDestroy()
    {
        textSizeSlider.onValueChanged.RemoveListener(OnTextSizeSliderValueChanged);
        textSpacingSlider.onValueChanged.RemoveListener(OnTextSpacingSliderValueChanged);
        if (lineSpacingSlider != null)
            lineSpacingSlider.onValueChanged.RemoveListener(OnLineSpacingSliderValueChanged);
        if (wordSpacingSlider != null)
            wordSpacingSlider.onValueChanged.RemoveListener(OnWordSpacingSliderValueChanged);
    }

    private void OnTextSizeSliderValueChanged(float value)
    {
        // For example, slider 0.5 maps to 1.0 and slider 1 maps to 1.5 with the default bounds.
        // FontLoader also hears the event below and reapplies the same multiplier, which gives the
        // same result because sizes are scaled from stored bases.
        float newSizeMult = Mathf.Lerp(minTextSizeMult, maxTextSizeMult, value);
        SingletonMB<FontLoader>.Instance.AdjustTextSize(newSizeMult);

        fontSettings.TextSize = newSizeMult;
        OnTextSizeChanged?.Invoke(newSizeMult);

        hasAnyChanged = true;
    }

    private void OnTextSpacingSliderValueChanged(float value)
    {
        float newSpacing = Mathf.Lerp(minTextSpacing, maxTextSpacing, value);
        SingletonMB<FontLoader>.Instance.AdjustTextSpacing(newSpacing);

        fontSettings.TextSpacing = newSpacing;

        hasAnyChanged = true;
    }

    private void OnLineSpacingSliderValueChanged(float value)
    {
        float newSpacing = Mathf.Lerp(minLineSpacing, maxLineSpacing, value);
        SingletonMB<FontLoader>.Instance.AdjustLineSpacing(newSpacing);

        fontSettings.LineSpacing = newSpacing;

        hasAnyChanged = true;
    }

    private void OnWordSpacingSliderValueChanged(float value)
    {
        float newSpacing = Mathf.Lerp(minWordSpacing, maxWordSpacing, value);
        SingletonMB<FontLoader>.Instance.AdjustWordSpacing(newSpacing);

        fontSettings.WordSpacing = newSpacing;

        hasAnyChanged = true;
    }

    /// <summary>
    /// FontLoader saves the flipped toggle to SettingsSave at once, but the JSON FontStyle field is
    /// written only when SaveSettings runs.
    /// </summary>
    public void ToggleFontStyle()
    {
        SingletonMB<FontLoader>.Instance.ToggleFontStyle();
        SingletonMB<FontLoader>.Instance.AdjustFontStyle(SingletonMB<FontLoader>.Instance.FontStyleToggle);

        UpdateFontStyleText();

        fontSettings.FontStyle = SingletonMB<FontLoader>.Instance.FontStyleToggle;

        hasAnyChanged = true;
    }

    /// <summary>
    /// Unlike ToggleFontStyle, this does not set hasAnyChanged.
    /// </summary>
    public void SetFontStyleToDefault()
    {
        SingletonMB<FontLoader>.Instance.FontStyleDefault();
        UpdateFontStyleText();

        fontSettings.FontStyle = SingletonMB<FontLoader>.Instance.FontStyleToggle;
    }

    public void UpdateFontStyleText()
    {
        fontStyleText.text = SingletonMB<FontLoader>.Instance.FontStyleToggle
            ? "OpenDyslexic"
            : ("Default");
    }

    public void LoadSettings()
    {
        if (File.Exists(filePath))
        {
            saveExist = true;

            string data = File.ReadAllText(filePath);
            // fontSettings must be assigned before the slider values are set below, because the
            // handlers write into it.
            fontSettings = JsonUtility.FromJson<FontSettings>(data);
        }
        else
        {
            saveExist = false;
            // Only size and character spacing are set here. Line spacing, word spacing and font
            // style keep their type defaults.
            fontSettings = new FontSettings
            {
                TextSize = initialTextSize,
                TextSpacing = 0f,
            };
        }


        // Clamps saved values into range so the slider positions match the values applied. For
        // example, a saved size of 2.0 becomes 1.5 and the slider goes to 1. Character spacing is
        // not clamped, but InverseLerp still limits its slider value to 0–1.
        float cachedTextSize = saveExist ? Mathf.Clamp(fontSettings.TextSize, minTextSizeMult, maxTextSizeMult) : initialTextSize;
        float cachedLineSpacing = saveExist ? Mathf.Clamp(fontSettings.LineSpacing, minLineSpacing, maxLineSpacing) : minLineSpacing;
        float cachedWordSpacing = saveExist ? Mathf.Clamp(fontSettings.WordSpacing, minWordSpacing, maxWordSpacing) : minWordSpacing;
        float cachedTextSpacing = saveExist ? fontSettings.TextSpacing : 0;
        bool cachedFontStyle = saveExist && fontSettings.FontStyle;

        // Assigning a different value fires the slider handlers, which apply the value to
        // FontLoader and overwrite the matching fontSettings field with the value Lerp gives back.
        textSizeSlider.value = Mathf.InverseLerp(minTextSizeMult, maxTextSizeMult, cachedTextSize);
        textSpacingSlider.value = Mathf.InverseLerp(minTextSpacing, maxTextSpacing, cachedTextSpacing);
        lineSpacingSlider.value = Mathf.InverseLerp(minLineSpacing, maxLineSpacing, cachedLineSpacing);
        wordSpacingSlider.value = Mathf.InverseLerp(minWordSpacing, maxWordSpacing, cachedWordSpacing);

        // There is no slider for font style, so it is applied directly. Its value comes from the
        // JSON file, while FontLoader's own toggle is read from SettingsSave.
        SingletonMB<FontLoader>.Instance.AdjustFontStyle(cachedFontStyle);

        Debug.LogError($"FontStyle: {cachedFontStyle}");

        fontStyleText.text = cachedFontStyle
            ? "OpenDyslexic"
            : ("Default");

        // Cleared last because the slider assignments above have just set the flag through their
        // handlers.
        hasAnyChanged = false;
    }

    /// <summary>
    /// Writes whatever fontSettings holds at the moment, including slider changes that have not
    /// been saved yet.
    /// </summary>
    public void SaveSettings()
    {
        hasAnyChanged = false;
        string json = JsonUtility.ToJson(fontSettings);
        if (!filePath.IsNullOrEmpty())
        {
            File.WriteAllText(filePath, json);
        }
    }

    /// <summary>
    /// Moving the sliders fires their handlers, so the defaults are applied right away and
    /// hasAnyChanged ends up true again if any slider moved. Font style is untouched and nothing is
    /// saved. Slider 0 for character spacing means minTextSpacing.
    /// </summary>
    public void ResetToDefault()
    {
        hasAnyChanged = false;
        textSizeSlider.value = Mathf.InverseLerp(minTextSizeMult, maxTextSizeMult, initialTextSize);
        lineSpacingSlider.value = Mathf.InverseLerp(minLineSpacing, maxLineSpacing, minLineSpacing);
        wordSpacingSlider.value = Mathf.InverseLerp(minWordSpacing, maxWordSpacing, minWordSpacing);
        textSpacingSlider.value = 0f;
    }

    /// <summary>
    /// These eight buttons all move the given slider by one step. The Slider clamps the value to
    /// its bounds, and any change fires that slider's handler.
    /// </summary>
    public void IncreaseTextSize(Slider slider)
    {
        slider.value += sliderMovementValue;
    }

    public void DecreaseTextSize(Slider slider)
    {
        slider.value -= sliderMovementValue;
    }

    public void IncreaseTextWordSpacing(Slider slider)
    {
        slider.value += sliderMovementValue;
    }

    public void DecreaseTextWordSpacing(Slider slider)
    {
        slider.value -= sliderMovementValue;
    }

    public void IncreaseTextSpacing(Slider slider)
    {
        slider.value += sliderMovementValue;
    }

    public void DecreaseTextSpacing(Slider slider)
    {
        slider.value -= sliderMovementValue;
    }

    public void IncreaseLineSpacing(Slider slider)
    {
        slider.value += sliderMovementValue;
    }

    public void DecreaseLineSpacing(Slider slider)
    {
        slider.value -= sliderMovementValue;
    }
}
