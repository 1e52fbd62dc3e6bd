/*
 * Picks the music for a minigame and hands it to the shared AudioManager. Each PlayMusic method
 * follows the same pattern for one minigame: it returns quietly when no AudioManager exists.
 * Otherwise it asks the manager whether that minigame's alternate music is on, and passes either
 * altClip or clip to SetCurrentMusic.
 */
using UnityEngine;

public class MinigameStationaryAudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Example: if IsHatGameAltMusicEnabled returns true, SetCurrentMusic receives altClip;
    /// otherwise it receives clip. The other PlayMusic methods differ only in which enable check
    /// they call.
    /// </summary>
    public void PlayMusicHatGame()
    {
        AudioManager instance = SingletonMB<AudioManager>.Instance;
        // Without an AudioManager nothing plays and no error is raised, so calling these methods
        // before the manager exists has no effect.
        if (instance == null)
        {
            return;
        }
        instance.SetCurrentMusic(SingletonMB<AudioManager>.Instance.IsHatGameAltMusicEnabled() ? this.altClip : this.clip);
    }

    public void PlayMusicHelpules()
    {
        AudioManager instance = SingletonMB<AudioManager>.Instance;
        if (instance == null)
        {
            return;
        }
        instance.SetCurrentMusic(SingletonMB<AudioManager>.Instance.IsHelpulesAltMusicEnabled() ? this.altClip : this.clip);
    }

    public void PlayMusicSaveThem()
    {
        AudioManager instance = SingletonMB<AudioManager>.Instance;
        if (instance == null)
        {
            return;
        }
        instance.SetCurrentMusic(SingletonMB<AudioManager>.Instance.IsSaveThemAltMusicEnabled() ? this.altClip : this.clip);
    }

    public void PlayMusicSlideyPiecesPuzzle()
    {
        AudioManager instance = SingletonMB<AudioManager>.Instance;
        if (instance == null)
        {
            return;
        }
        instance.SetCurrentMusic(SingletonMB<AudioManager>.Instance.IsSlideyPiecesAltMusicEnabled() ? this.altClip : this.clip);
    }

    public void PlayMusicCometsShooter()
    {
        AudioManager instance = SingletonMB<AudioManager>.Instance;
        if (instance == null)
        {
            return;
        }
        instance.SetCurrentMusic(SingletonMB<AudioManager>.Instance.IsCometShooterAltMusicEnabled() ? this.altClip : this.clip);
    }

    public void PlayMusicSpaceShooter()
    {
        AudioManager instance = SingletonMB<AudioManager>.Instance;
        if (instance == null)
        {
            return;
        }
        instance.SetCurrentMusic(SingletonMB<AudioManager>.Instance.IsSpaceShooterAltMusicEnabled() ? this.altClip : this.clip);
    }

    public void PlayMusicRoadCrossing()
    {
        AudioManager instance = SingletonMB<AudioManager>.Instance;
        if (instance == null)
        {
            return;
        }
        instance.SetCurrentMusic(SingletonMB<AudioManager>.Instance.IsRoadCrossingAltMusicEnabled() ? this.altClip : this.clip);
    }

    public void PlayMusicSkeeBall()
    {
        AudioManager instance = SingletonMB<AudioManager>.Instance;
        if (instance == null)
        {
            return;
        }
        instance.SetCurrentMusic(SingletonMB<AudioManager>.Instance.IsSkeeBallAltMusicEnabled() ? this.altClip : this.clip);
    }

    /// <summary>
    /// The default music, passed as a string to AudioManager.SetCurrentMusic.
    /// </summary>
    public string clip;

    /// <summary>
    /// Used in place of clip when the manager reports that the minigame's alternate music is
    /// enabled.
    /// </summary>
    public string altClip;

    public BaseMinigame minigame;
}
