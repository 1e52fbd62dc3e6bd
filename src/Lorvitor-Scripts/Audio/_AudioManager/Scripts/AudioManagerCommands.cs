/*
 * Gives static shortcuts into the AudioManager singleton, so scripts and events can drive music,
 * ambience, chase tracks, loops, pitch, snapshots and alternate tracks with one call. Most
 * forwarding methods go through AudioManager.Instance?., so with no manager present the call does
 * nothing. A few setters only record values in static fields; every caller shares those fields,
 * and they keep their values across scene loads until overwritten.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Static function calls for accessing AudioManager.
/// </summary>
public class AudioManagerCommands : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class resets these fields, so a value one script sets stays in force for the
    /// next caller.
    /// </summary>
    public static int CurrentChannel = 0;
    public static bool DoLoop = false;
    public static float Duration = -1;
    public static UnityEngine.Audio.AudioMixerGroup Group = null;

    public static Vector3 SpawnPosition;
    public static bool Is3D;

    public static AudioDatabaseType Type;

    public static void SetLoop(bool loop)
    {
        DoLoop = loop;
    }

    public static void SetChannel(int channel)
    {
        CurrentChannel = channel;
    }

    /// <summary>
    /// Copies the target's position at call time and marks later playback as 3D. The stored
    /// position does not follow the target afterwards, and nothing here sets Is3D back to false.
    /// </summary>
    public static void SetPositionCurrent(Transform target)
    {
        SpawnPosition = target.position;

        Is3D = true;
    }

    public static void SetMixer(UnityEngine.Audio.AudioMixerGroup group)
    {
        Group = group;
    }

    /// <summary>
    /// Records loop and channel in the shared static fields first, then plays by name through the
    /// single-argument overload.
    /// </summary>
    public static void PlayMusic(string audioName, int channel, bool loop)
    {
        SetLoop(loop);
        SetChannel(channel);

        PlayMusic(audioName);
    }

    /// <summary>
    /// Keeps whatever loop setting was last stored in DoLoop.
    /// </summary>
    public static void PlayMusic(string audioname, int channel)
    {
        PlayMusic(audioname, channel, DoLoop);
    }

    /// <summary>
    /// Ends in the manager's SetCurrentMusic, the same call SetCurrentMusic below makes.
    /// </summary>
    public static void PlayMusic(string audioName)
    {
        AudioManager.Instance?.SetCurrentMusic(audioName);
    }

    public static void PlayMusicInstantly(string audioName)
    {
        PlayMusic(audioName);
    }

    public static void SetVolume(float volume)
    {
        AudioManager.Instance?.SetVolume(volume);
    }

    public static void SetVolumeInstantly(float volume)
    {

    }

    /// <summary>
    /// Each of the four stop variants forwards to PausePlayingMusic.
    /// </summary>
    public static void StopMusic(int channel)
    {
        AudioManagerCommands.PausePlayingMusic();
    }

    public static void StopMusicInstantly(int channel)
    {
        AudioManagerCommands.PausePlayingMusic();
    }

    public static void StopMusicAll()
    {
        AudioManagerCommands.PausePlayingMusic();
    }

    public static void StopMusicAllInstantly()
    {
        AudioManagerCommands.PausePlayingMusic();
    }

    /// <summary>
    /// Needs a live AudioManager, because Instance is used here without a null check.
    /// </summary>
    public static void SetFadeOutDuration(float val)
    {
        AudioManager.Instance.SetOutDuration(val);
    }

    public static void FadeOutMusic(float val)
    {
        AudioManager.Instance?.FadeOutPlayingMusic(val);
    }

    /// <summary>
    /// Instance counterpart of FadeOutMusic. As a non-static method on a component, it can be
    /// picked as a persistent UnityEvent target in the inspector.
    /// </summary>
    public void FadeOutMusicv2(float val)
    {
        AudioManager.Instance?.FadeOutPlayingMusic(val);
    }

    /// <summary>
    /// Calls AudioManager.Cleanup statically, so no instance is looked up here.
    /// </summary>
    public static void Cleanup()
    {
        AudioManager.Cleanup();
    }

    public static void ClearCurrentMusic()
    {
        AudioManager.Instance?.ClearCurrentMusic();
    }

    public static void ClearChaseMusic()
    {
        AudioManager.Instance?.ClearChaseMusic();
    }

    public static void ClearAllChaseMusic()
    {
        AudioManager.Instance?.ClearAllChaseMusic();
    }
    public static void ClearAmbientMusic()
    {
        AudioManager.Instance?.ClearAmbientMusic();
    }

    public static void ClearLoop(string val)
    {
        AudioManager.Instance?.StopLoopAudio(val);
    }

    public static void ResumePlayingMusic()
    {
        AudioManager.Instance?.ResumePlayingMusic();
    }

    public static void PausePlayingMusic()
    {
        AudioManager.Instance?.PausePlayingMusic();
    }

    /// <summary>
    /// Sets the manager's chase music through SetChaseMusic.
    /// </summary>
    public static void SetOverrideMusic(string val)
    {
        AudioManager.Instance?.SetChaseMusic(val);
    }

    public static void SetAmbientMusic(string val)
    {
        AudioManager.Instance?.SetAmbientMusic(val);
    }

    public static void SetCurrentMusic(string val)
    {
        AudioManager.Instance?.SetCurrentMusic(val);
    }

    public static void AddLoop(string val)
    {
        AudioManager.Instance?.AddLoopAudio(val);
    }

    public static void PitchTransition(float target)
    {
        AudioManager.Instance?.PitchTransition(target);
    }

    /// <summary>
    /// Calls the manager's BreathingMinigameSnapshot; DefaultSS below calls DefaultSnapshot.
    /// </summary>
    public static void BreathingMinigameSS()
    {
        AudioManager.Instance?.BreathingMinigameSnapshot();
    }

    public static void DefaultSS()
    {
        AudioManager.Instance?.DefaultSnapshot();
    }

    /// <summary>
    /// EnableAltMusic takes no flag. The Enable...AltMusic methods below pass their bool straight
    /// to the matching manager method, so false is forwarded too rather than ignored.
    /// </summary>
    public static void EnableAltMusic()
    {
        AudioManager.Instance?.EnableAltMusic();
    }

    public static void EnableTitleAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.TitleAltMusic(switchMusic);
    }

    public static void EnableSCHAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.SCHAltMusic(switchMusic);
    }

    public static void EnableARCAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.ARCAltMusic(switchMusic);
    }

    public static void EnableDinAreaPastMusic(bool switchMusic)
    {
        AudioManager.Instance?.DinAreaPastAltMusic(switchMusic);
    }

    public static void EnableDinAreaFuturePastMusic(bool switchMusic)
    {
        AudioManager.Instance?.DinAreaFutureAltMusic(switchMusic);
    }

    public static void EnableARCHatGameAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.HatGameAltMusic(switchMusic);
    }

    public static void EnableARCHelpulesAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.HelpulesAltMusic(switchMusic);
    }

    public static void EnableARCSaveThemAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.SaveThemAltMusic(switchMusic);
    }

    public static void EnableARCSlideyPiecesAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.SlideyPiecesAltMusic(switchMusic);
    }

    public static void EnableARCCometShooterAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.CometShooterAltMusic(switchMusic);
    }

    public static void EnableARCSpaceShooterAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.SpaceShooterAltMusic(switchMusic);
    }

    public static void EnableARCRoadCrossingAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.RoadCrossingAltMusic(switchMusic);
    }

    public static void EnableARCSkeeBallAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.SkeeBallAltMusic(switchMusic);
    }

    public static void UnlockSCHAltMusic(bool unlock)
    {
        AudioManager.Instance?.UnlockSCHAltMusic(unlock);
    }

    /// <summary>
    /// Runs the manager's IsArcMinigamesComplete; nothing is returned to the caller.
    /// </summary>
    public static void CheckArcadeMinigamesCompletion()
    {
        AudioManager.Instance?.IsArcMinigamesComplete();
    }

    public static void EnableHoboAltMusic(bool switchMusic)
    {
        AudioManager.Instance?.HoboEndingMusic(switchMusic);
    }

    public static void PlayEndCreditsMusic()
    {
        AudioManager.Instance?.PlayEndCreditsMusic();
    }
}
