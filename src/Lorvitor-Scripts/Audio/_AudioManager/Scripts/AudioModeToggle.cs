/*
 * Lets a settings menu switch the audio manager between mono and stereo output, keeping a label
 * current and tracking unsaved toggles in HasAnyChanged. In Start, Initialized flips the current
 * mode and Load then applies the stored mode, so the flip is overwritten. Save persists through
 * the manager only after a toggle.
 */
using TMPro;
using UnityEngine;

public class AudioModeToggle : MonoBehaviour
{
    public bool HasAnyChanged { get; private set; }
    public TextMeshProUGUI toggleText;

    private int _cachedValue;

    public void Start()
    {
        _cachedValue = SettingsSave.Current.GetInt("AudioSpeakerMode", 1); // default is 1 for stereo.
        Initialized();
        Load();
    }

    public void Initialized()
    {
        if(AudioManager.Instance.speakerIsMono)
            AudioManager.Instance.SpeakerConfig("Stereo");
        else
            AudioManager.Instance.SpeakerConfig("Mono");

        UpdateToggleText();
    }
    
    public void ToggleSpeakerConfig()
    {
        if(AudioManager.Instance.speakerIsMono)
            AudioManager.Instance.SpeakerConfig("Stereo");
        else
            AudioManager.Instance.SpeakerConfig("Mono");

        HasAnyChanged = true;

        UpdateToggleText();
    }

    public void Load()
    {
        // Only a stored 1 means stereo; 0 or any other value selects mono.
        var val = _cachedValue == 1 ? "Stereo" : "Mono";

        AudioManager.Instance.SpeakerConfig(val);
        UpdateToggleText();

        HasAnyChanged = false;
    }

    /// <summary>
    /// Resets to stereo and saves at once, whether or not anything was toggled.
    /// </summary>
    public void ToDefault()
    {
        AudioManager.Instance.SpeakerConfig("Stereo");

        UpdateToggleText();
        AudioManager.Instance.SaveAudioSettings();

        HasAnyChanged = false;
    }

    public void Save()
    {
        _cachedValue = SettingsSave.Current.GetInt("AudioSpeakerMode", 1); // default is 1 for stereo.

        if(HasAnyChanged)
            AudioManager.Instance.SaveAudioSettings();

        HasAnyChanged = false;
    }

    private void UpdateToggleText()
    {
        toggleText.text = AudioManager.Instance.speakerIsMono ? "Mono" : "Stereo";
    }
}
