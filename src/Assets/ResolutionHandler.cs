/*
 * Cycles a resolution label through the settings class's list, storing and applying it on save or
 * revert.
 */
using TMPro;
using UnityEngine;

public class ResolutionHandler : MonoBehaviour
{
    public TMP_Text Text;
    public void Initialize() 
    {
        Text.text = SettingsSave.Current.GetString("FNAF/Settings/Graphics/ScreenResolution", FNAFSettings.SCREEN_RESOLUTION_DEFAULT_VALUE);
    }

    /// <summary>
    /// A label not in the list gives IndexOf -1, so up goes to index 0 and down to count - 2 (with
    /// 5 entries, index 3).
    /// </summary>
    public void ChangeResolutionUp()
    {
        int resolutionIndex = FNAFSettings.Resolutions.IndexOf(Text.text);
        Text.text = FNAFSettings.Resolutions[(resolutionIndex + 1 + FNAFSettings.Resolutions.Count) % FNAFSettings.Resolutions.Count];
    }

    public void ChangeResolutionDown()
    {
        int resolutionIndex = FNAFSettings.Resolutions.IndexOf(Text.text);
        Text.text = FNAFSettings.Resolutions[(resolutionIndex - 1 + FNAFSettings.Resolutions.Count) % FNAFSettings.Resolutions.Count];
    }

    /// <summary>
    /// Stores the label and asks the settings panel to apply it.
    /// </summary>
    public void SaveSettings()
    {
        SettingsSave.Current.SetString("FNAF/Settings/Graphics/ScreenResolution", Text.text);
        SingletonMB<SettingsPanel>.Instance.ApplySettings();
    }

    /// <summary>
    /// Initialize reloads the label from the value just written.
    /// </summary>
    public void RevertSettings(string value)
    {
        SettingsSave.Current.SetString("FNAF/Settings/Graphics/ScreenResolution", value);
        SingletonMB<SettingsPanel>.Instance.ApplySettings();
        Initialize();
    }
}
