/*
 * Cycles through three screen modes for a settings entry and shows the localized mode name.
 * Initialize shows the saved mode and sets index from it. Next and Previous change only index and
 * the label. SaveSettings stores the mode name and asks SettingsPanel to apply it. While enabled,
 * the label is refreshed on language change.
 */
using TMPro;
using UnityEngine;
using RenveDor.Localization;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class ScreenModeHandler : MonoBehaviour
{
    public TMP_Text Text;
    public int index;

    public void Initialize()
    {
        UpdateText();
        FNAFSettings.ScreenModeEnum screenMode;
        // The parse ignores case. If the saved string is not a mode name, index keeps its previous
        // value.
        if (System.Enum.TryParse(SettingsSave.Current.GetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", FNAFSettings.ScreenModeEnum.Borderless.ToString()), true, out screenMode))
        {
            index = (int)screenMode;
        }
    }

    void OnEnable()
    {
        LocalizationManager.LANGUAGE_CHANGED_EVENT += UpdateText;
    }

    void OnDisable()
    {
        LocalizationManager.LANGUAGE_CHANGED_EVENT -= UpdateText;
    }

    public void Next()
    {
        index = ((index + 1) + 3) % 3;
        Text.text = LocalizationManager.Get(((FNAFSettings.ScreenModeEnum)index).ToString());
    }
    public void Previous()
    {
        // Adding 3 keeps the result nonnegative: from 0, (-1 + 3) % 3 gives 2, and Next from 2
        // gives 0.
        index = ((index - 1) + 3) % 3;
        Text.text = LocalizationManager.Get(((FNAFSettings.ScreenModeEnum)index).ToString());
    }

    public void SaveSettings()
    {
        SettingsSave.Current.SetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", ((FNAFSettings.ScreenModeEnum)index).ToString());
        SingletonMB<SettingsPanel>.Instance.ApplySettings();
    }

    public void RevertSettings(string value)
    {
        SettingsSave.Current.SetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", value);
        SingletonMB<SettingsPanel>.Instance.ApplySettings();
        Initialize();
    }

    void UpdateText()
    {
        // Shows the saved mode rather than the pending index.
        Text.text = LocalizationManager.Get(SettingsSave.Current.GetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", FNAFSettings.ScreenModeEnum.Borderless.ToString()));
    }
}
