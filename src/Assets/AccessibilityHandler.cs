/*
 * Holds the accessibility menu's state (three speech toggles, speech volume, the world-noise
 * indicator and the hiding-minigame mode) in private fields and stores it in SettingsSave.Current
 * under the key constants. Assigning a speech property at once pushes the value to a speech
 * commander or the audio mixer, so changes are heard before any save. Every edit ends in
 * UpdateSettings, which rewrites the labels and the slider and sets HasAnyChanged; SaveSettings,
 * LoadSettings and ResetToDefault clear that flag again. Start loads and then refreshes, while
 * OnEnable only refreshes, and UpdateOptions shows or hides font-dependent options by language
 * index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Rendering;

public class AccessibilityHandler : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _TTSDialogueText;
    [SerializeField] private TextMeshProUGUI _TTSHUDText;
    [SerializeField] private TextMeshProUGUI _TTSMenuText;
    [SerializeField] private Slider _TTSVolumeSlider;
    [SerializeField] private TextMeshProUGUI _WorldNoiseText;
    [SerializeField] private TextMeshProUGUI _hidingMinigamesText;
    [SerializeField] private VolumeProfile _mainCameraVolume;
    [SerializeField] private FontManager fontManager;
    [SerializeField] private AutoUINavigationFix navigationFix;
    [SerializeField] private LanguageHandler languageHandler;
    [SerializeField] private float sliderMovementValue = 0.0435f;
    
    // STATE CHANGE actions
        private bool _CurrentTTSDialogue
        {
            get => _currentTTSDialogue;
            set
            {
                _currentTTSDialogue = value;
                GameplaySpeechCommander.Instance?.SetActivationDialogue(_currentTTSDialogue);
            }
        }
        /// <summary>
        /// Like the dialogue property above, each assignment is forwarded at once to the gameplay
        /// speech commander; the null-conditional call skips this when no instance exists, but the
        /// field still changes.
        /// </summary>
        private bool _CurrentTTSHUD
        {
            get => _currentTTSHUD;
            set
            {
                _currentTTSHUD = value;
                GameplaySpeechCommander.Instance?.SetActivationHUD(_currentTTSHUD);
            }
        }
        /// <summary>
        /// Menu speech goes to the UI speech commander rather than the gameplay one.
        /// </summary>
        private bool _CurrentTTSMenu
        {
            get => _currentTTSMenu;
            set
            {
                _currentTTSMenu = value;
                UISpeechCommander.Instance?.SetActivation(_currentTTSMenu);
            }
        }
        /// <summary>
        /// Every assignment, including the one in LoadSettings, converts the value to decibels on
        /// the mixer, so volume is audible before saving.
        /// </summary>
        private float _CurrentTTSVolume
        {
            get => _currentTTSVolume;
            set
            {
                _currentTTSVolume = value;
                ChangeTTSVolumedB(_currentTTSVolume);
            }
        }
    /// <summary>
    /// Static, so listeners need no reference to this handler; it is raised last in SaveSettings,
    /// after every key and the font settings are written.
    /// </summary>
    public static System.Action OnSettingsSaved;
    public const string TTS_DIALOGUE_KEY = "TTSDialogue";
    public const string TTS_HUD_KEY = "TTSHUD";
    public const string TTS_MENU_KEY = "TTSMenu";
    public const string TTS_VOLUME_KEY = "TTSVolume";
    private const string _WORLDNOISEINDICATORKEY = "WorldNoiseIndicator";
    public const string AUTO_HIDING_MINIGAMES_KEY = "AutoHidingMinigames";
    [SerializeField] private List<GameObject> optionsToDisableIfNotEnglish = new List<GameObject>();
    /// <summary>
    /// Shown or hidden by UpdateOptions depending on the language index.
    /// </summary>
    [SerializeField] private List<GameObject> optionsToDisableIfDifferentFont = new List<GameObject>();

    /// <summary>
    /// Set by UpdateSettings to its argument; SaveSettings, LoadSettings and ResetToDefault reset
    /// it to false.
    /// </summary>
    public bool HasAnyChanged { get; private set; }

    public const float TTS_VOLUME_DEFAULT_VALUE = 1;

    private bool _currentTTSDialogue;
    private bool _currentTTSHUD;
    private bool _currentTTSMenu;
    private float _currentTTSVolume;
    private bool _currentWorldNoise;
    private bool _hidingMinigames;

    /// <summary>
    /// On first enable this runs before Start, so it shows the field defaults (all off, slider at
    /// 0) until Start loads the stored values.
    /// </summary>
    private void OnEnable()
    {
        UpdateUI();
    }

    void Start()
    {
        LoadSettings();
        UpdateUI();
    }

    #region UPDATE UI
    /// <summary>
    /// Passes false so that a plain refresh does not mark the menu as changed; the language step is
    /// skipped when no LanguageHandler is assigned.
    /// </summary>
    public void UpdateUI()
    {
        if (languageHandler)
        {
            UpdateOptions(languageHandler.index);
        }
        UpdateSettings(false);
        fontManager.UpdateFontStyleText();
    }
    #endregion

    #region SPEECH TOGGLE
    /// <summary>
    /// Toggles go through the property, so speech turns on or off immediately; UpdateSettings then
    /// marks the menu dirty.
    /// </summary>
    public void ToggleTTSDialogue()
    {
        _CurrentTTSDialogue = !_CurrentTTSDialogue;
        UpdateSettings();
    }

    public void ToggleTTSHUD()
    {
        _CurrentTTSHUD = !_CurrentTTSHUD;
        UpdateSettings();
    }

    public void ToggleTTSMenu()
    {
        _CurrentTTSMenu = !_CurrentTTSMenu;
        UpdateSettings();
    }
    #endregion

    #region SPEECH VOLUME
    /// <summary>
    /// Steps by sliderMovementValue, e.g. 1.0 - 0.0435 = 0.9565.
    /// </summary>
    public void DecreaseTTSVolume()
    {
        UpdateTTSVolume(_CurrentTTSVolume - sliderMovementValue);
    }

    public void IncreaseTTSVolume()
    {
        UpdateTTSVolume(_CurrentTTSVolume + sliderMovementValue);
    }

    /// <summary>
    /// The value is read back from the slider because the slider clamps to its range, so stepping
    /// past the maximum stores the maximum, not the overshoot.
    /// </summary>
    public void UpdateTTSVolume(float volume)
    {
        _TTSVolumeSlider.value = volume;
        _CurrentTTSVolume = _TTSVolumeSlider.value;
        UpdateSettings();
    }
    #endregion

    #region ACCESSIBILITY OPTIONS
    /// <summary>
    /// These two options have no immediate effect here; they are only written to storage on save.
    /// </summary>
    public void ToggleWorldNoise()
    {
        _currentWorldNoise = !_currentWorldNoise;
        UpdateSettings();
    }

    public void ToggleHidingMinigames()
    {
        _hidingMinigames = !_hidingMinigames;
        UpdateSettings();
    }
    #endregion

    #region SET SETTINGS
    /// <summary>
    /// Labels are the literal strings "On"/"Off"; hadChanges defaults to true, so any caller that
    /// omits it marks the menu dirty.
    /// </summary>
    public void UpdateSettings(bool hadChanges = true)
    {
        _TTSDialogueText.text = _CurrentTTSDialogue ? "On" : "Off";
        _TTSHUDText.text = _CurrentTTSHUD ? "On" : "Off";
        _TTSMenuText.text = _CurrentTTSMenu ? "On" : "Off";

        _TTSVolumeSlider.value = _CurrentTTSVolume;
        _WorldNoiseText.text = _currentWorldNoise ? "On" : "Off";
        // The hiding-minigames label is optional; without it only the field is kept.
        if (_hidingMinigamesText != null)
        {
            _hidingMinigamesText.text = _hidingMinigames ? "Auto Play" : "Default";
        }

        HasAnyChanged = hadChanges;
    }
    #endregion

    /// <summary>
    /// Inspector hooks invoked by ResetToDefault, LoadSettings and SaveSettings respectively.
    /// </summary>
    [SerializeField]
    private UnityEvent onDefault;
    [SerializeField]
    private UnityEvent onLoad;
    [SerializeField]
    private UnityEvent onSave;

    #region ON SAVE

    /// <summary>
    /// Booleans are stored as 1 or 0, matching the "== 1" reads in LoadSettings and
    /// VerifyIfChanged.
    /// </summary>
    public void SaveSettings()
    {
        SettingsSave.Current.SetInt(TTS_DIALOGUE_KEY, _CurrentTTSDialogue ? 1 : 0);
        SettingsSave.Current.SetInt(TTS_HUD_KEY, _CurrentTTSHUD ? 1 : 0);
        SettingsSave.Current.SetInt(TTS_MENU_KEY, _CurrentTTSMenu ? 1 : 0);
        SettingsSave.Current.SetFloat(TTS_VOLUME_KEY, _CurrentTTSVolume);
        SettingsSave.Current.SetInt(_WORLDNOISEINDICATORKEY, _currentWorldNoise ? 1 : 0);
        SettingsSave.Current.SetInt(AUTO_HIDING_MINIGAMES_KEY, _hidingMinigames ? 1 : 0);

        if(fontManager)
        {
            fontManager.SaveSettings();
        }    
        onSave?.Invoke();
        HasAnyChanged = false;

        OnSettingsSaved?.Invoke();
    }
    #endregion

    #region ON LOAD
    /// <summary>
    /// Missing keys fall back to off and to volume 1; the properties are used so commanders and
    /// mixer pick up the loaded values. UpdateSettings(true) sets the flag, which is then cleared,
    /// because loading is not a user change.
    /// </summary>
    public void LoadSettings()
    {
        _CurrentTTSDialogue = SettingsSave.Current.GetInt(TTS_DIALOGUE_KEY, 0) == 1;
        _CurrentTTSHUD = SettingsSave.Current.GetInt(TTS_HUD_KEY, 0) == 1;
        _CurrentTTSMenu = SettingsSave.Current.GetInt(TTS_MENU_KEY, 0) == 1;
        _CurrentTTSVolume = SettingsSave.Current.GetFloat(TTS_VOLUME_KEY, TTS_VOLUME_DEFAULT_VALUE);
        _currentWorldNoise = SettingsSave.Current.GetInt(_WORLDNOISEINDICATORKEY, 0) == 1;
        
        _hidingMinigames = SettingsSave.Current.GetInt(AUTO_HIDING_MINIGAMES_KEY, 0) == 1;

        onLoad?.Invoke();
        UpdateSettings(true);
        HasAnyChanged = false;
    }
    #endregion

    #region ON DEFAULT
    /// <summary>
    /// Resets fields through the properties (so speech and mixer update), invokes onDefault, then
    /// saves at once, so a reset is persisted without a separate Save.
    /// </summary>
    public void ResetToDefault()
    {
        _CurrentTTSDialogue = false;
        _CurrentTTSHUD = false;
        _CurrentTTSMenu = false;
        _CurrentTTSVolume = TTS_VOLUME_DEFAULT_VALUE;
        _currentWorldNoise = false;
        _hidingMinigames = false;
        
        onDefault?.Invoke();

        UpdateSettings();
        SaveSettings();
        HasAnyChanged = false;
    }
    #endregion

    /// <summary>
    /// Compares dialogue, HUD, menu, volume and world-noise against storage; a hiding-minigame
    /// change is seen only through HasAnyChanged. The float compare is exact: a volume of 0.9565
    /// against a stored 1 counts as changed.
    /// </summary>
    public bool VerifyIfChanged()
    {
        bool speakText = _CurrentTTSDialogue != (SettingsSave.Current.GetInt(TTS_DIALOGUE_KEY,0) == 1);
        bool speakHUD = _CurrentTTSHUD != (SettingsSave.Current.GetInt(TTS_HUD_KEY,0) == 1);
        bool speakMenus = _CurrentTTSMenu != (SettingsSave.Current.GetInt(TTS_MENU_KEY,0) == 1);
        bool speechVolume = _CurrentTTSVolume != SettingsSave.Current.GetFloat(TTS_VOLUME_KEY, TTS_VOLUME_DEFAULT_VALUE);
        bool worldNoise = _currentWorldNoise != (SettingsSave.Current.GetInt(_WORLDNOISEINDICATORKEY, 0) == 1);

        return HasAnyChanged || speakText || speakHUD || speakMenus || speechVolume || worldNoise;
    }

    /// <summary>
    /// Indices 6, 7, 8, 10 and 12 reset the font style and hide the font-dependent options; 0 to 5,
    /// 9 and 11 show them; any other index leaves them as they are.
    /// </summary>
    public void UpdateOptions(int index)
    {
        Debug.Log($"[AccessibilityHandler] Language Index: {index}");

        switch (index)
        {
            case 0:
                foreach (GameObject textOptions in optionsToDisableIfDifferentFont)
                {
                    textOptions.SetActive(true);
                }
                
            break;
                
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 9:
            case 11:
                foreach (GameObject textOptions in optionsToDisableIfDifferentFont)
                {
                    textOptions.SetActive(true);
                }
            break;

            case 6:
            case 7:
            case 8:
            case 10:
            case 12:
                fontManager.SetFontStyleToDefault();
                foreach (GameObject textOptions in optionsToDisableIfDifferentFont)
                {
                    textOptions.SetActive(false);
                }
            break;
        }

        // Button activity may have just changed, so the navigation list is rebuilt and relinked
        // after the switch.
        navigationFix.GetButtons();
        navigationFix.FixNavigation();
    }

    #region QUICK MENU 
    /// <summary>
    /// Turns off all three speech toggles but leaves volume alone; the explicit flag repeats what
    /// UpdateSettings already set.
    /// </summary>
    public void TurnTTSOff()
    {
        _CurrentTTSDialogue = false;
        _CurrentTTSHUD = false;
        _CurrentTTSMenu = false;
        UpdateSettings();
        HasAnyChanged = true;
    }
    #endregion

    #region COLOR MODE
    #endregion

    #region DYSLEXIC FONT
    #endregion

    #region SPEECH VOLUME LOGIC
    /// <summary>
    /// Writes the decibel value to the main mixer's exposed "SGSVolume" parameter.
    /// </summary>
    public void ChangeTTSVolumedB(float linear)
    {
        SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("SGSVolume", VolumeConversion.LinearToDecibel(linear));
    }
    #endregion
}
