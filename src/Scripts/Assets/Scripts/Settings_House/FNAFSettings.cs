// The game's settings: the keys they are saved under, the screen resolutions and modes to choose from, the
// difficulty, and applying the saved graphics and audio settings to the screen, the brightness and the mixer.
using System;
using System.Collections.Generic;
using RenveDor.Localization;
using UnityEngine;

public static class FNAFSettings
{
    public const string GRAPHICS_KEY = "FNAF/Settings/Graphics/";
    public const string AUDIO_KEY = "FNAF/Settings/Audio/";
    const string DIFFICULTY_KEY = "FNAF/Settings/Gameplay/Difficulty";
    const float DEFAULT_BRIGHTNESS = 0.1f;

    public const string SCREEN_RESOLUTION_DEFAULT_VALUE = "1920x1080";

    // Width "x" height, as the resolution is shown and saved.
    public static readonly List<string> Resolutions = new List<string>
    {
        "1280x720", "1366x768", "1600x900", "1920x1080", "2560x1440", "3840x2160"
    };

    public enum ScreenModeEnum
    {
        Fullscreen,
        Borderless,
        Windowed
    }

    public static AdventureDifficulty CurrentDifficulty()
        => (AdventureDifficulty)SettingsSave.Current.GetInt(DIFFICULTY_KEY, (int)AdventureDifficulty.Normal);

    public static bool TrySetDifficulty(AdventureDifficulty difficulty)
    {
        if (!Enum.IsDefined(typeof(AdventureDifficulty), difficulty))
            return false;
        SettingsSave.Current.SetInt(DIFFICULTY_KEY, (int)difficulty);
        return true;
    }

    // Applies every saved setting, as the game starts.
    public static void Initialize()
    {
        Run();
        UpdateVolume();
    }

    // Applies the saved graphics settings: resolution, screen mode and brightness.
    public static void Run()
    {
        string resolution = SettingsSave.Current.GetString(GRAPHICS_KEY + "ScreenResolution", SCREEN_RESOLUTION_DEFAULT_VALUE);
        if (!TryParseResolution(resolution, out int width, out int height))
            TryParseResolution(SCREEN_RESOLUTION_DEFAULT_VALUE, out width, out height);

        if (!Enum.TryParse(SettingsSave.Current.GetString(GRAPHICS_KEY + "ScreenMode", ScreenModeEnum.Borderless.ToString()), true, out ScreenModeEnum mode))
            mode = ScreenModeEnum.Borderless;

        Screen.SetResolution(width, height, mode == ScreenModeEnum.Fullscreen ? FullScreenMode.ExclusiveFullScreen
            : mode == ScreenModeEnum.Borderless ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        if (SingletonSO<GlobalSettingsScriptable>.Instance)
            SingletonSO<GlobalSettingsScriptable>.Instance.SetBrightness(SettingsSave.Current.GetFloat(GRAPHICS_KEY + "ScreenBrightness", DEFAULT_BRIGHTNESS));
    }

    // Sets the mixer's volumes from the saved ones.
    public static void UpdateVolume()
    {
        var mixerReference = SingletonSO<AudioMixerReferenceScript>.Instance;
        if (!mixerReference || !mixerReference.GetMainMixer)
            return;

        mixerReference.GetMainMixer.SetFloat("MasterVolume", VolumeConversion.LinearToDecibel(SettingsSave.Current.GetFloat(AUDIO_KEY + "Master", 1f)));
        mixerReference.GetMainMixer.SetFloat("MusicVolume", VolumeConversion.LinearToDecibel(SettingsSave.Current.GetFloat(AUDIO_KEY + "Music", 1f)));
        mixerReference.GetMainMixer.SetFloat("SFXVolume", VolumeConversion.LinearToDecibel(SettingsSave.Current.GetFloat(AUDIO_KEY + "SFX", 1f)));
    }

    // Puts the settings panel's tab (graphics, audio, controls, accessibility) back to the defaults; they are
    // saved when the panel's changes are confirmed.
    public static void ResetToDefault(int tabIndex)
    {
        var panel = SingletonMB<SettingsPanel>.Instance;
        if (!panel)
            return;

        switch (tabIndex)
        {
            case 0:
                panel.ResolutionHandler.Text.text = SCREEN_RESOLUTION_DEFAULT_VALUE;
                panel.ScreenModeHandler.index = (int)ScreenModeEnum.Borderless;
                panel.ScreenModeHandler.Text.text = LocalizationManager.Get(ScreenModeEnum.Borderless.ToString());
                panel.ScreenBrightnessExtender.ResetDefault();
                break;

            case 1:
                var audio = panel.AudioHandler;
                audio.MasterSlider.value = 1f;
                audio.MusicSlider.value = 1f;
                audio.SFXSlider.value = 1f;
                audio.IsAltMusic = false;
                if (audio.altMusicValue != null)
                    audio.altMusicValue.text = "OFF";
                break;

            case 2:
                panel.ResetAllBindings();
                break;

            case 3:
                panel.ResetAccessibility();
                break;
        }
    }

    static bool TryParseResolution(string resolution, out int width, out int height)
    {
        width = height = 0;
        string[] parts = resolution?.Split('x');
        return parts != null && parts.Length == 2 && int.TryParse(parts[0], out width) && int.TryParse(parts[1], out height);
    }
}
