/*
 * Keeps one persistent instance that holds the run-toggle flag in a serialized RunToggleSettings
 * asset, and loads and saves that flag through GlobalSave under "ToggleRun". Awake destroys any
 * later duplicate object and loads the stored flag.
 */
using UnityEngine;

public class RunToggleLoader : MonoBehaviour
{
    private static RunToggleLoader _instance;
    public static RunToggleLoader Instance => _instance;

    [SerializeField]
    private RunToggleSettings toggleSettings;

    public const string ToggleRunKey = "ToggleRun";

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
        LoadToggleRun(); // Load the saved toggle state when the game starts
    }

    public bool GetToggleRun()
    {
        return toggleSettings.ToggleRun;
    }

    public void SetToggleRun(bool value)
    {
        toggleSettings.ToggleRun = value;
    }

    public void LoadToggleRun()
    {
        // A missing key means false, and only a stored 1 means true.
        if (GlobalSave.Current.HasKey(ToggleRunKey))
        {
            bool toggleRun = GlobalSave.Current.GetInt(ToggleRunKey, 0) == 1;
            toggleSettings.ToggleRun = toggleRun;
        }
        else
        {
            toggleSettings.ToggleRun = false; // Default value
        }
    }

    public void SaveToggleRun()
    {
        int toggleRunValue = toggleSettings.ToggleRun ? 1 : 0;
        // Writes 1 or 0 to GlobalSave.Current. No further save call is made here.
        GlobalSave.Current.SetInt(ToggleRunKey, toggleRunValue);
    }
}
