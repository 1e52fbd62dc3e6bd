/*
 * Switches every child AudioSource on or off each frame by whether the visible room's name
 * contains DisableKeyword, ignoring case, and does nothing while no room is visible; it also holds
 * the current looping music clip.
 */
using UnityEngine;

public class AudioLooping : SingletonMB<AudioLooping>
{
    public MixedAudioClip CurrentMusic;
    public string DisableKeyword;

    private void Update()
    {
        if (SingletonMB<LocationManager>.Instance.VisibleRoom != null)
        {
            if (SingletonMB<LocationManager>.Instance.VisibleRoom.name.Contains(DisableKeyword, System.StringComparison.InvariantCultureIgnoreCase))
            {
                foreach (var item in GetComponentsInChildren<AudioSource>())
                {
                    item.enabled = false;
                }
            }
            else
            {
                foreach (var item in GetComponentsInChildren<AudioSource>())
                {
                item.enabled = true;
                }
            }
            
        }
    }

    /// <summary>
    /// Either branch stores newclip, so the clip is always replaced; nothing here starts or stops
    /// playback.
    /// </summary>
    public void PlayLoopingMusic(MixedAudioClip newclip)
    {
        if (CurrentMusic != null)
        {    
        CurrentMusic = newclip;
            return;
        }
        CurrentMusic = newclip;
    }

    public bool IsPlaying()
    {
        return CurrentMusic != null && CurrentMusic.Clip != null;
    }
}
