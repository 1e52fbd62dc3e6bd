/*
 * Applies the player's text-size, spacing and font-style choices to TextMeshProUGUI components
 * found under configured parent objects. In Awake it collects those components and records each
 * one's authored font size and font, so later settings are always computed from those originals. A
 * copy that is not the shared Instance hands what it collected to Instance through the Add
 * methods. Saved size and spacing come from the fontSettings.json file in the persistent data
 * path, while the font toggle comes from SettingsSave under "FontStyleToggle". Size updates arrive
 * through FontManager.OnTextSizeChanged, and spacing and font changes come from direct calls made
 * by FontManager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Newtonsoft.Json;
using System.IO;
using System.Linq;

public class FontLoader : SingletonMB<FontLoader>
{
    /// <summary>
    /// Maps each text to the fontSize it had when registered. Sizes are always scaled from this
    /// base, so applying multipliers one after another does not compound them.
    /// </summary>
    private readonly Dictionary<TextMeshProUGUI, float> textComponentsToChangeSize = new();
    private readonly List<TextMeshProUGUI> textComponentsToChangeSpacing = new();
    /// <summary>
    /// Holds each text's original font, which is put back whenever the dyslexic-font toggle is off.
    /// </summary>
    private readonly Dictionary<TextMeshProUGUI, TMP_FontAsset> textFontStyle = new();

    /// <summary>
    /// Holds the most recently applied values. When no save file exists, lastTextSize is set to 25
    /// and the other three to 0.
    /// </summary>
    private float lastTextSize;
    private float lastTextSpacing;
    private float lastLineSpacing;
    private float lastWordSpacing;

    [SerializeField]
    private bool changeSize = false;
    [SerializeField]
    private bool changeSpacing = false;
    [SerializeField]
    protected bool adjustLineSpacing;
    [SerializeField]
    private bool changeFont = true;

    [SerializeField]
    private TMP_FontAsset openDyslexicFont = null;

    [Tooltip("The parent object of texts to resize.")]
    public List<GameObject> objectsToResize = new List<GameObject>();
    [Tooltip("The parent object of texts to resize.")]
    public List<GameObject> objectsToIgnoreSpacing = new List<GameObject>();

    private bool lastFontStyleToggle;
    private const string SaveFileName = "fontSettings.json";

    public bool FontStyleToggle => lastFontStyleToggle;

    protected override void Awake()
    {
        base.Awake();

        if (objectsToResize != null)
        {
            // Decides whether the texts under the current parent get spacing changes: true unless
            // that parent object itself is listed in objectsToIgnoreSpacing. Nested children are
            // matched only through their listed parent.
            bool canChangeSpacing = false;
            // Relies on Unity's implicit bool conversion to skip null or destroyed entries in the
            // list.
            foreach (GameObject obj in objectsToResize.Where(go => go))
            {
                if (changeSpacing)
                    canChangeSpacing = !objectsToIgnoreSpacing.Contains(obj);

                // Passing true includes inactive children, so texts on hidden panels are
                // registered as well.
                foreach (TextMeshProUGUI textComponent in obj.GetComponentsInChildren<TextMeshProUGUI>(true))
                {
                    // TryAdd keeps the first recorded value when a component sits under two listed
                    // parents.
                    if (changeSize) textComponentsToChangeSize.TryAdd(textComponent, (textComponent.fontSize));
                    if (changeFont) textFontStyle.TryAdd(textComponent, (textComponent.font));

                    if (changeSpacing && canChangeSpacing)
                        textComponentsToChangeSpacing.Add(textComponent);
                }
            }
        }

        // If another object already holds Instance, this one forwards its collected texts so that
        // Instance controls them too, then empties its parent list.
        if (Instance != null && Instance != this)
        {
            if (textComponentsToChangeSize != null) Instance.AddTextToResize(textComponentsToChangeSize);
            if (textComponentsToChangeSpacing != null) Instance.AddTextToChangeSpacing(textComponentsToChangeSpacing);
            if (textFontStyle != null) Instance.AddTextToChangeFont(textFontStyle);
            objectsToResize.Clear();
        }

        // Runs after collection because LoadSettings applies the saved values to the texts
        // gathered above.
        LoadSettings();
        LoadToggleFontStyle();

        // Unsubscribed in OnDestroy so the static event keeps no reference to a destroyed loader.
        FontManager.OnTextSizeChanged += OnTextSizeChanged;
    }

    protected override void OnDestroy()
    {
        FontManager.OnTextSizeChanged -= OnTextSizeChanged;
        base.OnDestroy();
    }

    /// <summary>
    /// Existing keys are left alone, so a text that is already registered keeps its original base
    /// size.
    /// </summary>
    public void AddTextToResize(Dictionary<TextMeshProUGUI, float> textList)
    {
        foreach (KeyValuePair<TextMeshProUGUI, float> keyValuePair in textList)
        {
            textComponentsToChangeSize.TryAdd(keyValuePair.Key, keyValuePair.Value);
        }
    }

    /// <summary>
    /// The Contains check on the list keeps duplicates out, at linear cost for each added text.
    /// </summary>
    public void AddTextToChangeSpacing(List<TextMeshProUGUI> textList)
    {
        foreach (TextMeshProUGUI text in textList)
        {
            if (!textComponentsToChangeSpacing.Contains(text))
            {
                textComponentsToChangeSpacing.Add(text);
            }
        }
    }

    /// <summary>
    /// Adds texts to the size table in exactly the same way as AddTextToResize.
    /// </summary>
    public void AddText(Dictionary<TextMeshProUGUI, float> textList)
    {
        foreach (KeyValuePair<TextMeshProUGUI, float> keyValuePair in textList)
        {
            textComponentsToChangeSize.TryAdd(keyValuePair.Key, keyValuePair.Value);
        }
    }

    public void AddTextToChangeFont(Dictionary<TextMeshProUGUI, TMP_FontAsset> textList)
    {
        foreach (KeyValuePair<TextMeshProUGUI, TMP_FontAsset> keyValuePair in textList)
        {
            textFontStyle.TryAdd(keyValuePair.Key, keyValuePair.Value);
        }
    }

    protected void OnTextSizeChanged(float sizeMultiplier)
    {
        AdjustTextSize(sizeMultiplier);
        lastTextSize = sizeMultiplier;
    }

    /// <summary>
    /// Turns on auto-sizing with a minimum of 1 and a maximum of base size times multiplier, so
    /// text can shrink to fit but never grows past the scaled size. For example, a base of 24 with
    /// multiplier 1.5 gives a maximum of 36. Destroyed keys are skipped by the Unity null check.
    /// </summary>
    public void AdjustTextSize(float sizeMultiplier)
    {
        foreach (KeyValuePair<TextMeshProUGUI, float> pair in textComponentsToChangeSize)
        {
            if (pair.Key != null)
            {
                pair.Key.enableAutoSizing = true;
                pair.Key.fontSizeMin = 1;
                pair.Key.fontSizeMax = pair.Value * sizeMultiplier;
            }
        }
    }

    /// <summary>
    /// Sets the same absolute character spacing on every registered spacing text. The line and word
    /// variants below do the same.
    /// </summary>
    public void AdjustTextSpacing(float spacing)
    {
        foreach (TextMeshProUGUI text in textComponentsToChangeSpacing)
        {
            text.characterSpacing = spacing;
        }
    }

    public void AdjustLineSpacing(float spacing)
    {
        foreach (TextMeshProUGUI text in textComponentsToChangeSpacing)
        {
            text.lineSpacing = spacing;
        }
    }
    public void AdjustWordSpacing(float spacing)
    {
        foreach (TextMeshProUGUI text in textComponentsToChangeSpacing)
        {
            text.wordSpacing = spacing;
        }
    }

    /// <summary>
    /// True swaps in openDyslexicFont and false restores each text's recorded original font.
    /// Where(a =&gt; a) skips destroyed texts.
    /// </summary>
    public void AdjustFontStyle(bool style)
    {
        foreach (TextMeshProUGUI text in textFontStyle.Keys.Where(a => a))
        {
            text.font = style ? openDyslexicFont : (textFontStyle[text]);
        }
    }

    public bool GetFont()
    {
        return lastFontStyleToggle;
    }

    /// <summary>
    /// The stored TextSize is the multiplier that FontManager writes, and it is passed straight to
    /// AdjustTextSize. When the file exists, all five values are applied. When it does not, the
    /// defaults are only stored and the texts keep their authored look.
    /// </summary>
    protected void LoadSettings()
    {
        LoadToggleFontStyle();

        string read = Application.persistentDataPath + "/" + SaveFileName;
        if (File.Exists(read))
        {
            string data = File.ReadAllText(read);
            FontSettings saveData = JsonUtility.FromJson<FontSettings>(data);

            lastTextSize = saveData.TextSize;
            lastTextSpacing = saveData.TextSpacing;
            lastWordSpacing = saveData.WordSpacing;
            lastLineSpacing = saveData.LineSpacing;

            AdjustTextSize(lastTextSize);
            AdjustTextSpacing(lastTextSpacing);
            AdjustLineSpacing(lastLineSpacing);
            AdjustWordSpacing(lastWordSpacing);
            AdjustFontStyle(lastFontStyleToggle);
        }
        else
        {
            lastTextSize = 25f;
            lastTextSpacing = 0f;
            lastWordSpacing = 0f;
            lastLineSpacing = 0f;
        }
    }

    /// <summary>
    /// Flips and persists the toggle but does not apply it. FontManager.ToggleFontStyle calls
    /// AdjustFontStyle afterwards.
    /// </summary>
    public void ToggleFontStyle()
    {
        lastFontStyleToggle = !lastFontStyleToggle;
        SaveToggleFontStyle();
    }

    /// <summary>
    /// Sets the toggle to false, applies the original fonts right away and persists 0.
    /// </summary>
    public void FontStyleDefault()
    {
        AdjustFontStyle(lastFontStyleToggle = false);
        SaveToggleFontStyle();
    }

    public void LoadToggleFontStyle()
    {
        // A missing key or any stored value other than 1 reads as false.
        lastFontStyleToggle = SettingsSave.Current.HasInt("FontStyleToggle") && SettingsSave.Current.GetInt("FontStyleToggle", 0) == 1;
    }

    public void SaveToggleFontStyle()
    {
        int keyClick = lastFontStyleToggle ? 1 : 0;
        SettingsSave.Current.SetInt("FontStyleToggle", keyClick);
    }
}
