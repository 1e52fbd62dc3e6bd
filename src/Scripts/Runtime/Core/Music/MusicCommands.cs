/*
 * A serializable music command whose mode and music type select one AudioManager call. Execute
 * makes that call and fetches or creates the AudioManager each time. Set passes the name and the
 * volume, rescaled from 0–100 to 0–1. Clear empties the matching slot, and None does nothing.
 */
using UnityEngine;

/// <summary>
/// Holds all commands that handle music.
/// </summary>
[System.Serializable]
public class MusicCommands
{
    private enum Mode
    {
        None,
        Set,
        Clear
    }

    private enum MusicType
    {
        Scene,
        Level,
        Chase
    }

    private const float MIN_VOLUME = 0f;
    private const float MAX_VOLUME = 100f;

    [SerializeField]
    private MusicType type;

    [SerializeField]
    private Mode mode;
    /// <summary>
    /// Only Set passes this name. Clear ignores it.
    /// </summary>
    public string name;

    [Range(MIN_VOLUME, MAX_VOLUME)]
    public float volume = MAX_VOLUME;

    /// <summary>
    /// This is true only for Set, the one mode that reads name and volume.
    /// </summary>
    private bool AudioInfoUsable => mode != Mode.None && mode != Mode.Clear;

    /// <summary>
    /// Gets the names of all music settings. 
    /// </summary>
    public string[] GetAudioNames => AudioManager.MusicNames;

    
    /// <summary>
    /// Executes music commands based off the set type and mode.
    /// </summary>
    public void Execute()
    {
        Mode match = mode;
        switch (match)
        {
            // None leaves all current music unchanged.
            case Mode.None:
                break;
            case Mode.Set:
                switch (type)
                {
                    case MusicType.Scene:
                        // The scale is applied here: a volume of 100 becomes 1.0 and 50 becomes
                        // 0.5. Scene goes to the ambient music slot, and Level goes to the current
                        // music slot.
                        SingletonMB<AudioManager>.GetOrCreateInstance().SetAmbientMusic(name, volume * 0.01f);
                        break;
                    case MusicType.Level:
                        SingletonMB<AudioManager>.GetOrCreateInstance().SetCurrentMusic(name, volume * 0.01f);
                        break;
                    case MusicType.Chase:
                        SingletonMB<AudioManager>.GetOrCreateInstance().SetChaseMusic(name, volume * 0.01f);
                        break;
                }
                break;
            case Mode.Clear:
                switch (type)
                {
                    case MusicType.Scene:
                        SingletonMB<AudioManager>.GetOrCreateInstance().ClearAmbientMusic();
                        break;
                    case MusicType.Level:
                        SingletonMB<AudioManager>.GetOrCreateInstance().ClearCurrentMusic();
                        break;
                    case MusicType.Chase:
                        SingletonMB<AudioManager>.GetOrCreateInstance().ClearChaseMusic();
                        break;
                }
                break;
        }
    }
}
