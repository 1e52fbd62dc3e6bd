/*
 * Keeps one persistent instance that holds the QTE single-press flag in a serialized
 * QTEModeSettings object, and loads and saves that flag under the "SinglePress" settings key.
 * Awake destroys any later duplicate object and loads the saved mode, so readers see the stored
 * value from startup.
 */
using UnityEngine;

public class QTEModeLoader : MonoBehaviour
{
    private static QTEModeLoader _instance;
    public static QTEModeLoader Instance => _instance;

    [SerializeField]
    private QTEModeSettings qteModeSettings;

    public const string QTEMode = "SinglePress";

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            _instance = this;
        }

        DontDestroyOnLoad(gameObject);
        LoadQTEMode(); // Load the saved mode when the game starts
    }

    public bool IsSinglePressMode()
    {
        return qteModeSettings.SinglePressMode;
    }

    public void SetSinglePressMode(bool value)
    {
        qteModeSettings.SinglePressMode = value;
    }

    public void LoadQTEMode()
    {
        // A missing key reads as false, and any stored value other than 1 also reads as false.
        if (SettingsSave.Current.HasInt(QTEMode))
        {
            bool isSinglePressMode = SettingsSave.Current.GetInt(QTEMode, 0) == 1;
            qteModeSettings.SinglePressMode = isSinglePressMode;
        }
        else
        {
            qteModeSettings.SinglePressMode = false; // Default value
        }
    }

    public void SaveQTEMode()
    {
        bool isSinglePressMode = qteModeSettings.SinglePressMode;
        SettingsSave.Current.SetInt(QTEMode, isSinglePressMode ? 1 : 0);
        // Writes 1 or 0, then asks GameLoader to save the settings.
        GameLoader.TrySaveSettings();
    }
}
