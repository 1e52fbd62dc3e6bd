/*
 * Binds three volume sliders and an alternative-music toggle to stored settings. Awake copies
 * stored values into the sliders, but slider moves are not written back until SaveSettings, which
 * stores them and then applies each one to the main mixer in decibels. RevertSettings writes the
 * values it is given, reapplies the mixer and reloads the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AudioHandler : MonoBehaviour
{
    /// <summary>
    /// Same string as the literal "AltMusic" key used in the calls below.
    /// </summary>
    public const string ALT_MUSIC = "AltMusic";
    #region VARIABLES 
    public Slider MasterSlider;
    public Slider MusicSlider;
    public Slider SFXSlider;
    public TextMeshProUGUI altMusicValue;
    private bool _isAltMusic;
    public bool IsAltMusic
    {
        get => _isAltMusic;
        set => _isAltMusic = value;
    }
    [SerializeField] private float sliderMovementValue = 0.0435f;
    #endregion

    #region UPDATE SETTINGS
    /// <summary>
    /// Sliders are filled before any Start, so the menu opens showing stored values.
    /// </summary>
    public void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Missing keys default to full linear volume (1) and alternative music off.
    /// </summary>
    public void Initialize()
    {
        MasterSlider.value = SettingsSave.Current.GetFloat("FNAF/Settings/Audio/Master", 1f);
        MusicSlider.value = SettingsSave.Current.GetFloat("FNAF/Settings/Audio/Music", 1f);
        SFXSlider.value = SettingsSave.Current.GetFloat("FNAF/Settings/Audio/SFX", 1f);
        _isAltMusic = SettingsSave.Current.GetInt("AltMusic", 0) == 1;
        // The label is optional here; the flag is loaded either way.
        if (altMusicValue != null)
        {
            altMusicValue.text = _isAltMusic ? "ON" : "OFF";
        }
    }

    #endregion

    #region ON SAVE
    /// <summary>
    /// The mixer is fed values read back from storage rather than from the sliders, so it always
    /// reflects what was stored.
    /// </summary>
    public void SaveSettings()
    {
        SettingsSave.Current.SetFloat("FNAF/Settings/Audio/Master", MasterSlider.value);
        SettingsSave.Current.SetFloat("FNAF/Settings/Audio/Music", MusicSlider.value);
        SettingsSave.Current.SetFloat("FNAF/Settings/Audio/SFX", SFXSlider.value);
        SettingsSave.Current.SetInt("AltMusic", _isAltMusic ? 1 : 0);

        ChangeMasterVolumedB(SettingsSave.Current.GetFloat("FNAF/Settings/Audio/Master", 1f));
        ChangeMusicVolumedB(SettingsSave.Current.GetFloat("FNAF/Settings/Audio/Music", 1f));
        ChangeSFXVolumedB(SettingsSave.Current.GetFloat("FNAF/Settings/Audio/SFX", 1f));
    }
    #endregion

    /// <summary>
    /// Any altMusic other than 1 reads back as off; Initialize then resyncs the sliders and label
    /// with the reverted values.
    /// </summary>
    public void RevertSettings(float masterValue, float musicValue, float sFXValue, int altMusic)
    {
        SettingsSave.Current.SetFloat("FNAF/Settings/Audio/Master", masterValue);
        SettingsSave.Current.SetFloat("FNAF/Settings/Audio/Music", musicValue);
        SettingsSave.Current.SetFloat("FNAF/Settings/Audio/SFX", sFXValue);
        SettingsSave.Current.SetInt("AltMusic", altMusic);

        ChangeMasterVolumedB(SettingsSave.Current.GetFloat("FNAF/Settings/Audio/Master", 1f));
        ChangeMusicVolumedB(SettingsSave.Current.GetFloat("FNAF/Settings/Audio/Music", 1f));
        ChangeSFXVolumedB(SettingsSave.Current.GetFloat("FNAF/Settings/Audio/SFX", 1f));

        Initialize();
    }

    #region SLIDER CONTROLS
    /// <summary>
    /// The slider clamps to its range, e.g. 0.5 becomes 0.5435 and 1 stays at its maximum; the
    /// mixer is not touched until save.
    /// </summary>
    public void IncreaseSlider(Slider slider)
    {
        slider.value += sliderMovementValue;
    }

    public void DecreaseSlider(Slider slider) 
    {
        slider.value -= sliderMovementValue;
    }
    
    #endregion

    #region TOGGLES
    /// <summary>
    /// Flips the flag and label only; the choice is stored on SaveSettings.
    /// </summary>
    public void SetAlternativeMusic()
    {
        _isAltMusic = !_isAltMusic;
        altMusicValue.text = _isAltMusic ? "ON" : "OFF";
    }
    #endregion

    #region AUDIO MIXER
    /// <summary>
    /// Each method sets one exposed mixer parameter from a linear 0 to 1 style value converted to
    /// decibels.
    /// </summary>
    public void ChangeMasterVolumedB(float linear)
    {
        SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("MasterVolume", VolumeConversion.LinearToDecibel(linear));
    }

    public void ChangeMusicVolumedB(float linear)
    {
        SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("MusicVolume", VolumeConversion.LinearToDecibel(linear));
    }

    public void ChangeSFXVolumedB(float linear)
    {
        SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.SetFloat("SFXVolume", VolumeConversion.LinearToDecibel(linear));
    }
    #endregion
}
