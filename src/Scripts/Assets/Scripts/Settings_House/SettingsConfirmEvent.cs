/*
 * Coordinates committing or reverting a settings panel. Initialized snapshots the saved
 * resolution, screen mode, brightness, language, volumes, alt music and bindings at Start and
 * again after each confirm or revert. CheckForChanges compares the current handler state with that
 * snapshot and with the handlers' own HasAnyChanged flags. ConfirmSettingChanges saves the
 * assigned handlers, persists through GameLoader, takes a new snapshot and closes the panel.
 * RevertSettingChanges is a coroutine that pushes the snapshot back into the handlers and waits
 * for the language revert. Bindings are kept per control scheme.
 */
using System.Collections;
using System.Collections.Generic;
using RenveDor.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class SettingsConfirmEvent : MonoBehaviour
{
    public ResolutionHandler resolutionHandler;
    public ScreenModeHandler screenModeHandler;
    public ScreenBrightnessExtender brightnessHandler;
    public LanguageHandler languageHandler;
    public FontManager fontHandler;
    public ContrastHandler contrastHandler;
    public AudioHandler audioHandler;
    public AccessibilityHandler accessibilityHandler;
    public SpriteSizeManager spriteSizeManager;
    public HintRate hintRate;
    public QTEMode qteMode;
    public AudioModeToggle audioModeToggle;
    public RunToggle runModeToggle;
    public SpeedrunTimerController speedrunTimerController;
    /// <summary>
    /// The order matters to getRebindHandler: 0 KeyboardMouse, 1 Gamepad, 2 Gamepad_Dualshock, 3
    /// Switch.
    /// </summary>
    public RebindSaveLoad[] rebindHandlers;

    /// <summary>
    /// These snapshot fields are refilled by Initialized, and CheckForChanges compares against
    /// them.
    /// </summary>
    private string initialResolution;
    private string initialScreenMode;
    private float initialBrightness;
    private string initialLanguage;
    private float initialMasterVolume;
    private float initialSFXVolume;
    private float initialMusicVolume;
    /// <summary>
    /// JSON of the binding overrides for the current scheme at snapshot time.
    /// </summary>
    private string initialBinding;
    private bool initialAltMusic;

    public GameObject confirmationPrompt;

    [SerializeField]
    private CanvasGroup settingsCanvasGroup;
    [SerializeField]
    private Image settingsRayCastBlocker;

    [SerializeField]
    UnityEvent OnConfirmation;

    /// <summary>
    /// Called at the start of both confirm and revert.
    /// </summary>
    public void Confirm()
    {
        OnConfirmation?.Invoke();
    }

    void Start()
    {
        Initialized();
    }

    public void UpdateConfirmationText()
    {
        confirmationPrompt.SetActive(true);
        // Passing false hides the settings canvas and enables the raycast blocker while the prompt
        // is up.
        SettingMasking(false);

        Debug.LogError("Language changes = " + languageHandler.Text.text + " | " + initialLanguage);
        Debug.LogError("Screen Mode changes = " + ((FNAFSettings.ScreenModeEnum)screenModeHandler.index).ToString() + " | " + initialScreenMode);
    }

    public bool CheckForChanges()
    {
        string resultMsg = "These items have changes in it \n";
        bool result = false;

        // Appends the label of each differing item and ORs the result. For example, if only
        // brightness differs, the log lists Brightness and true is returned.
        void CheckForChange(bool sampleResult, string msg)
        {
            resultMsg += (sampleResult) ? msg + "\n" : string.Empty;
            result |= sampleResult;
        }

        // Resolution and language compare the displayed label text with the snapshot string.
        CheckForChange(resolutionHandler.Text.text != initialResolution, "Resolution");
        CheckForChange(((FNAFSettings.ScreenModeEnum)screenModeHandler.index).ToString() != initialScreenMode, "Screen mode");
        CheckForChange(HasFloatingPointSettingChanged(brightnessHandler.temporaryBrightness, initialBrightness), "Brightness");
        CheckForChange(languageHandler.Text.text != initialLanguage, "Language");
        CheckForChange(HasFloatingPointSettingChanged(audioHandler.MasterSlider.value, initialMasterVolume), "Master Volume");
        CheckForChange(HasFloatingPointSettingChanged(audioHandler.SFXSlider.value, initialSFXVolume), "SFX Volume");
        CheckForChange(HasFloatingPointSettingChanged(audioHandler.MusicSlider.value, initialMusicVolume), "Music Volume");
        // The trailing handler test makes this false whenever no rebind handler matches the
        // current scheme.
        CheckForChange(initialBinding != getRebindHandler()?.actions.SaveBindingOverridesAsJson() && getRebindHandler(), "Inputs");
        CheckForChange(!(initialAltMusic == audioHandler.IsAltMusic), "Alt Music Volume");
        CheckForChange(accessibilityHandler.VerifyIfChanged(), "Accessibility");
        CheckForChange(contrastHandler.HasAnyChanged, "Contrast");
        CheckForChange(fontHandler.HasAnyChanged, "Font Handler");
        CheckForChange(spriteSizeManager.HasAnyChanged, "Sprite Size");
        CheckForChange(hintRate.HasAnyChanged, "Hint Rate");
        CheckForChange(qteMode.HasAnyChanged, "QTE Mode");
        CheckForChange(audioModeToggle.HasAnyChanged, "Audio Mode");
        // Optional toggles that are not assigned count as unchanged.
        CheckForChange(runModeToggle ? runModeToggle.HasAnyChanged : false, "Run Mode");
        CheckForChange(speedrunTimerController ? speedrunTimerController.HasAnyChanged : false, "Speedrun Mode");

        if (result) Debug.Log(resultMsg);
        return result;
    }

    private bool HasFloatingPointSettingChanged(float newSetting, float initialSetting)
    {
        // One 0.025 brightness step counts as a change: 0.1 to 0.125 differs by 0.025, which is at
        // least 0.0249, while 0.1 to 0.12 does not count.
        return Mathf.Abs(newSetting - initialSetting) >= 0.0249f; // Treat changes less than 0.0249f as negligible
    }

    public void Initialized()
    {
        // Audio and the rebinds of every scheme are loaded before the snapshot is read.
        audioHandler.Initialize();

        foreach (var rebindHandler in rebindHandlers)
            rebindHandler.LoadRebinds();

        initialResolution = SettingsSave.Current.GetString(FNAFSettings.GRAPHICS_KEY + "ScreenResolution", FNAFSettings.SCREEN_RESOLUTION_DEFAULT_VALUE);
        initialScreenMode = SettingsSave.Current.GetString(FNAFSettings.GRAPHICS_KEY + "ScreenMode", FNAFSettings.ScreenModeEnum.Borderless.ToString());
        initialBrightness = SettingsSave.Current.GetFloat(FNAFSettings.GRAPHICS_KEY + "ScreenBrightness", 0.1f);
        // Language comes from LocalizationManager, not from the save.
        initialLanguage = LocalizationManager.Language;

        initialMasterVolume = SettingsSave.Current.GetFloat(FNAFSettings.AUDIO_KEY + "Master", 1);
        initialSFXVolume = SettingsSave.Current.GetFloat(FNAFSettings.AUDIO_KEY + "SFX", 1);
        initialMusicVolume = SettingsSave.Current.GetFloat(FNAFSettings.AUDIO_KEY + "Music", 1);

        initialAltMusic = SettingsSave.Current.GetInt(AudioHandler.ALT_MUSIC, 0) == 1;

        if (SettingsSave.Current.HasString("rebinds"))
        {
            initialBinding = SettingsSave.Current.GetString("rebinds", null);
        }
        else
        {
            // With no saved rebinds key, the current scheme's overrides become the snapshot and
            // are saved, so the key exists on the next call.
            initialBinding = getRebindHandler()?.actions.SaveBindingOverridesAsJson();
            getRebindHandler().SaveRebinds();
        }
    }

    public void ConfirmSettingChanges()
    {
        Confirm();
        Debug.LogError("[SettingsConfirmEvent] Confirm Settings Change");

        // Each handler is saved only if it is assigned. The speedrun timer only has its change
        // flag cleared.
        if (resolutionHandler)
            resolutionHandler.SaveSettings();
        if (screenModeHandler)
            screenModeHandler.SaveSettings();
        if (brightnessHandler)
            brightnessHandler.SaveSettings();
        if (audioHandler)
            audioHandler.SaveSettings();
        if (accessibilityHandler)
            accessibilityHandler.SaveSettings();
        if (fontHandler)
            fontHandler.SaveSettings();
        if (contrastHandler)
            contrastHandler.Save();
        if (spriteSizeManager)
            spriteSizeManager.Save();
        if (hintRate)
            hintRate.Save();
        if (qteMode)
            qteMode.Save();
        if (audioModeToggle)
            audioModeToggle.Save();
        if (speedrunTimerController)
            speedrunTimerController.HasAnyChanged = false;
        if (runModeToggle)
            runModeToggle.Save();

        getRebindHandler()?.SaveRebinds();

        GameLoader.TrySaveSettings();

        // The snapshot is retaken after saving so that later comparisons use the committed values.
        // The following CheckForChanges only logs any differences that remain.
        Initialized();
        CheckForChanges();

        SetAutoSwitchControlSchemes(true);

        SingletonMB<SettingsPanel>.Instance.ClosePanel();
    }

    /// <summary>
    /// Callers must run this as a coroutine, because the language revert is yielded and the later
    /// steps wait for it.
    /// </summary>
    public IEnumerator RevertSettingChanges()
    {
        Debug.LogError("cancelchange");

        Confirm();
        // Passing true shows the settings canvas again and disables the raycast blocker.
        SettingMasking(true);

        resolutionHandler.RevertSettings(initialResolution);
        screenModeHandler.RevertSettings(initialScreenMode);
        brightnessHandler.RevertSettings(initialBrightness);
        yield return languageHandler.RevertSettings(initialLanguage);

        // The argument order is master, music, SFX, then alt music as 1 or 0.
        audioHandler.RevertSettings(initialMasterVolume, initialMusicVolume, initialSFXVolume, initialAltMusic ? 1 : 0);

        accessibilityHandler.LoadSettings();
        getRebindHandler()?.LoadRebinds();

        fontHandler.LoadSettings();
        contrastHandler.Revert();
        spriteSizeManager.LoadSettings();
        hintRate.Load();
        qteMode.Revert();
        audioModeToggle.Load();
        if (speedrunTimerController)
            speedrunTimerController.HasAnyChanged = false;
        if (runModeToggle)
            runModeToggle.HasAnyChanged = false;

        Initialized();
    }

    RebindSaveLoad getRebindHandler()
    {
        // Schemes are matched ignoring case in the current culture. An unrecognised scheme returns
        // null, which callers guard with ?. where they use it.
        string cs = GameInput.CurrentControlScheme;

        if (cs.Equals(GameInput.ControlScheme.KeyboardMouse.ToString(), System.StringComparison.CurrentCultureIgnoreCase))
            return rebindHandlers[0];
        else if (cs.Equals(GameInput.ControlScheme.Gamepad.ToString(), System.StringComparison.CurrentCultureIgnoreCase))
            return rebindHandlers[1];
        else if (cs.Equals(GameInput.ControlScheme.Gamepad_Dualshock.ToString(), System.StringComparison.CurrentCultureIgnoreCase))
            return rebindHandlers[2];
        else if (cs.Equals(GameInput.ControlScheme.Switch.ToString(), System.StringComparison.CurrentCultureIgnoreCase))
            return rebindHandlers[3];

        return null;
    }

    public static void RegisterBindingChange()
    {
    }

    public void SetAutoSwitchControlSchemes(bool value)
    {
        // The flag is inverted: passing true allows the player input to switch schemes
        // automatically.
        GameInput.GetPlayerInput.neverAutoSwitchControlSchemes = !value;
    }

    public void SettingMasking(bool active)
    {
        Debug.Log($"Masking! {active}");
        settingsRayCastBlocker.enabled = !active;
        settingsCanvasGroup.alpha = active ? 1 : 0;
    }
}
