/*
 * Plays this object's clip at its position and keeps that sound continuous across repeated Start
 * calls. It records identifiers in GameSave.Current.EventsCompleted, and static dictionaries
 * shared by all instances hold each created sound's remaining lifetime and stored time. Without
 * playSeamless, Start creates a sound through DirectionalAudioSystem on every call, resuming from
 * the stored values once the identifier is recorded; with playSeamless, it plays through
 * audioPlayer the first time, then later finds the already-playing source by its GameObject name
 * and moves it here. OnAudioCleanup fills the dictionaries when a created sound is disabled and
 * records the Done identifier once no time remains, after which playOnce sounds are not recreated.
 * GetClip and FindAudioSource pick the clip from the same scene switch, so they must change
 * together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StationaryAudioPlayer : MonoBehaviour
{
    public AudioClip clipToListen;
    /// <summary>
    /// Chosen instead of clipToListen when the AudioManager alt-music flag for the selected scene
    /// is on; never used for Default.
    /// </summary>
    public AudioClip altClip;
    public AudioMix Mix;
    /// <summary>
    /// When true the sound is not looped, and once the Done identifier is recorded Start plays
    /// nothing on either path.
    /// </summary>
    public bool playOnce;
    /// <summary>
    /// Start renames this GameObject to customIdentifier before either identifier is read, so both
    /// identifiers change with it.
    /// </summary>
    public bool overrideIdentifier;
    public string customIdentifier;
    public bool useWithAltClip;
    /// <summary>
    /// Selects which AudioManager alt-music check GetClip and FindAudioSource use; Default and any
    /// unlisted value always mean clipToListen.
    /// </summary>
    public enum WhatScene
    {
        DiningAreaFuture,
        Ep1DiningAreaPast,
        School,
        Ep1Arcade,
        HoboEnding,
        Default,
    }

    public WhatScene scene;

    /// <summary>
    /// Forwarded to DirectionalAudioSystem.TryCreateSound, so it affects only the non-seamless
    /// path.
    /// </summary>
    public bool isMusic;

    /// <summary>
    /// Short aliases for the static dictionaries, keyed by AudioIdentifier.
    /// </summary>
    private SerializableDictionary<string, float> ATR => ActiveTimeRemaining;
    private SerializableDictionary<string, int> ATS => ActiveTimeSrc;

    /// <summary>
    /// Rebuilt from the GameObject name on every read. An object named Radio yields
    /// StationaryAudio/Radio/Playing and StationaryAudio/Radio/Done, and two objects with the same
    /// name share save entries and stored times.
    /// </summary>
    public string AudioIdentifier => "StationaryAudio/" + name + "/Playing";
    public string DoneAudioIdentifier => "StationaryAudio/" + name + "/Done";

    /// <summary>
    /// Static, so entries outlive any one instance and scene until removed; they are not written to
    /// GameSave here.
    /// </summary>
    public static SerializableDictionary<string, float> ActiveTimeRemaining = new SerializableDictionary<string, float>();
    public static SerializableDictionary<string, int> ActiveTimeSrc = new SerializableDictionary<string, int>();

    /// <summary>
    /// Builds the flags for TryCreateSound: GlobalAudio true and Unscaled false gives ATTR_GLOBAL
    /// alone, and both false gives ATTR_NONE.
    /// </summary>
    private SND_ATTR GetAttributes()
    {
        SND_ATTR toUse = SND_ATTR.ATTR_NONE;

        if (GlobalAudio)
            toUse |= SND_ATTR.ATTR_GLOBAL;

        if (Unscaled)
            toUse |= SND_ATTR.ATTR_UNSCALED;

        return toUse;
    }

    /// <summary>
    /// Runs the whole Start decision again; once the identifier is recorded, this takes a resume or
    /// find branch instead of a fresh start.
    /// </summary>
    public void ReStart()
    {
        Start();
    }
    // Start is called before the first frame update
    void Start()
    {
        // Returns before any identifier is recorded or sound created while the AudioLooping
        // singleton is playing.
        if (UseAudioLooping && SingletonMB<AudioLooping>.Instance.IsPlaying())
        {
            return;
        }

        if (overrideIdentifier)
            this.name = customIdentifier;

        if (!playSeamless)
        {

            // First play of a one-shot. Records the identifier in the save and the exporter, drops
            // stale stored values and creates the sound from the beginning. Subscribing
            // OnAudioCleanup is what later stores its remaining time.
            if (playOnce && !GameSave.Current.EventsCompleted.Contains(AudioIdentifier))
            {
                GameSave.Current.EventsCompleted.Add(AudioIdentifier);
                QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, AudioIdentifier);
                ATR.Remove(AudioIdentifier);
                ATS.Remove(AudioIdentifier);
                DirectionalAudioSystem.TryCreateSound(transform.position, GetClip(), out var src, GetAttributes(), null, null, isMusic);
                src.AudioSrc.volume = Mix.Volume;
                src.AudioSrc.pitch = Mix.Pitch;
                src.AudioIdentifier = AudioIdentifier;
                src.DoneAudioIdentifier = DoneAudioIdentifier;
                src.OnDisableEvent += OnAudioCleanup;

                // Linear rolloff makes the sound fully 3D with no doppler, fading linearly from
                // minRolloffRange to maxRolloffRange.
                if (Mix != null && Mix.LinearRolloff)
                {
                    src.AudioSrc.rolloffMode = AudioRolloffMode.Linear;
                    src.AudioSrc.minDistance = Mix.minRolloffRange;
                    src.AudioSrc.maxDistance = Mix.maxRolloffRange;

                    src.AudioSrc.spatialBlend = 1;
                    src.AudioSrc.dopplerLevel = 0;
                }

                // _src is set only on the non-seamless path, so FadeOut and FadeIn return early
                // for seamless sounds.
                _src = src;
            }
            else if (playOnce && GameSave.Current.EventsCompleted.Contains(AudioIdentifier) &&
                     !GameSave.Current.EventsCompleted.Contains(DoneAudioIdentifier))
            {
                // Resumes a one-shot that started earlier but has no Done entry. The stored time
                // is passed as the start time and the remaining lifetime is reapplied; if either
                // was never stored, the sound is created without it.
                float? remainingToSet = default;
                int? timeToSet = default;
                if (ActiveTimeRemaining.TryGetValue(AudioIdentifier, out var remainingTime))
                {
                    remainingToSet = remainingTime;
                }

                if (ActiveTimeSrc.TryGetValue(AudioIdentifier, out var time))
                {
                    timeToSet = time;
                }

                DirectionalAudioSystem.TryCreateSound(transform.position, GetClip(), out var src, GetAttributes(), null, timeToSet, isMusic);
                if (remainingToSet != null)
                    src.SetNewLifetime(remainingToSet.Value, Unscaled);

                src.AudioSrc.volume = Mix.Volume;
                src.AudioSrc.pitch = Mix.Pitch;
                src.AudioIdentifier = AudioIdentifier;
                src.DoneAudioIdentifier = DoneAudioIdentifier;
                src.OnDisableEvent += OnAudioCleanup;

                if (Mix != null && Mix.LinearRolloff)
                {
                    src.AudioSrc.rolloffMode = AudioRolloffMode.Linear;
                    src.AudioSrc.minDistance = Mix.minRolloffRange;
                    src.AudioSrc.maxDistance = Mix.maxRolloffRange;

                    src.AudioSrc.spatialBlend = 1;
                    src.AudioSrc.dopplerLevel = 0;
                }

                _src = src;
            }
            else if (!playOnce && !GameSave.Current.EventsCompleted.Contains(AudioIdentifier))
            {
                // First play of a looping sound. SetLoop(true) below keeps it running, and the
                // Done identifier is never checked for loops.
                GameSave.Current.EventsCompleted.Add(AudioIdentifier);
                QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, AudioIdentifier);
                ATR.Remove(AudioIdentifier);
                ATS.Remove(AudioIdentifier);

                DirectionalAudioSystem.TryCreateSound(transform.position, GetClip(), out var src, GetAttributes(), null, null, isMusic);

                src.SetLoop(true);
                src.AudioSrc.volume = Mix.Volume;
                src.AudioSrc.pitch = Mix.Pitch;
                src.AudioIdentifier = AudioIdentifier;
                src.DoneAudioIdentifier = DoneAudioIdentifier;
                src.OnDisableEvent += OnAudioCleanup;

                if (Mix != null && Mix.LinearRolloff)
                {
                    src.AudioSrc.rolloffMode = AudioRolloffMode.Linear;
                    src.AudioSrc.minDistance = Mix.minRolloffRange;
                    src.AudioSrc.maxDistance = Mix.maxRolloffRange;

                    src.AudioSrc.spatialBlend = 1;
                    src.AudioSrc.dopplerLevel = 0;
                }

                _src = src;
            }
            else if (!playOnce && GameSave.Current.EventsCompleted.Contains(AudioIdentifier))
            {
                // Recreates an already-recorded loop from the stored values, the same way as the
                // one-shot resume but looping.
                float? remainingToSet = default;
                int? timeToSet = default;
                if (ActiveTimeRemaining.TryGetValue(AudioIdentifier, out var remainingTime))
                {
                    remainingToSet = remainingTime;
                }

                if (ActiveTimeSrc.TryGetValue(AudioIdentifier, out var time))
                {
                    timeToSet = time;
                }

                DirectionalAudioSystem.TryCreateSound(transform.position, GetClip(), out var src, GetAttributes(), null, timeToSet, isMusic);
                if (remainingToSet != null)
                    src.SetNewLifetime(remainingToSet.Value, Unscaled);

                src.SetLoop(true);

                src.AudioSrc.volume = Mix.Volume;
                src.AudioSrc.pitch = Mix.Pitch;
                src.AudioIdentifier = AudioIdentifier;
                src.DoneAudioIdentifier = DoneAudioIdentifier;
                src.OnDisableEvent += OnAudioCleanup;

                if (Mix != null && Mix.LinearRolloff)
                {
                    src.AudioSrc.rolloffMode = AudioRolloffMode.Linear;
                    src.AudioSrc.minDistance = Mix.minRolloffRange;
                    src.AudioSrc.maxDistance = Mix.maxRolloffRange;

                    src.AudioSrc.spatialBlend = 1;
                    src.AudioSrc.dopplerLevel = 0;
                }
                    

                _src = src;
            }
        }

        else
        {
            // stopSeamless takes priority over playing: it clears the identifier and destroys the
            // shared source.
            if (stopSeamless)
            {
                StopSeamlessAudio();
            }

            else if (playOnce && !GameSave.Current.EventsCompleted.Contains(AudioIdentifier))
            {
                // Seamless first play goes through audioPlayer rather than DirectionalAudioSystem,
                // so OnAudioCleanup is not subscribed and no stored values are kept for it.
                // PlayingSource is read only after PlayAudio.
                GameSave.Current.EventsCompleted.Add(AudioIdentifier);
                QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, AudioIdentifier);
                ATR.Remove(AudioIdentifier);
                ATS.Remove(AudioIdentifier);
                audioPlayer.mixedAudio.Clip = GetClip();
                audioPlayer.PlayAudio();
                audioPlayer.mixedAudio.PlayingSource.volume = Mix.Volume;

                if (Mix != null && Mix.LinearRolloff)
                {
                    audioPlayer.mixedAudio.PlayingSource.rolloffMode = AudioRolloffMode.Linear;
                    audioPlayer.mixedAudio.PlayingSource.minDistance = Mix.minRolloffRange;
                    audioPlayer.mixedAudio.PlayingSource.maxDistance = Mix.maxRolloffRange;

                    audioPlayer.mixedAudio.PlayingSource.spatialBlend = 1;
                    audioPlayer.mixedAudio.PlayingSource.dopplerLevel = 0;
                }
            }
            else if (playOnce && GameSave.Current.EventsCompleted.Contains(AudioIdentifier) &&
                     !GameSave.Current.EventsCompleted.Contains(DoneAudioIdentifier))
            {
                
                Debug.Log("event completed contains " + AudioIdentifier);
                // A later Start of a seamless one-shot creates nothing: it finds the source
                // already playing, reapplies volume and rolloff and moves it to this object. If
                // none is found, nothing plays.
                AudioSource src = FindAudioSource();
                if (src != null)
                {
                    src.volume = Mix.Volume;
                    if (Mix != null && Mix.LinearRolloff)
                    {
                        src.rolloffMode = AudioRolloffMode.Linear;
                        src.minDistance = Mix.minRolloffRange;
                    src.maxDistance = Mix.maxRolloffRange;

                    src.spatialBlend = 1;
                    src.dopplerLevel = 0;
                }
                    
                    src.transform.position = transform.position;
                } 
            }
            else if (!playOnce && !GameSave.Current.EventsCompleted.Contains(AudioIdentifier))
            {
                Debug.Log("event completed contains " + AudioIdentifier);
                // Seamless first play of a loop, through audioPlayer.PlayLoop.
                GameSave.Current.EventsCompleted.Add(AudioIdentifier);
                QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, AudioIdentifier);
                ATR.Remove(AudioIdentifier);
                ATS.Remove(AudioIdentifier);
                audioPlayer.mixedAudio.Clip = GetClip();
                audioPlayer.PlayLoop();
                audioPlayer.mixedAudio.PlayingSource.volume = Mix.Volume;
                
                if (Mix != null && Mix.LinearRolloff)
                {
                    audioPlayer.mixedAudio.PlayingSource.rolloffMode = AudioRolloffMode.Linear;
                    audioPlayer.mixedAudio.PlayingSource.minDistance = Mix.minRolloffRange;
                    audioPlayer.mixedAudio.PlayingSource.maxDistance = Mix.maxRolloffRange;

                    audioPlayer.mixedAudio.PlayingSource.spatialBlend = 1;
                    audioPlayer.mixedAudio.PlayingSource.dopplerLevel = 0;
                }
            }
            else if (!playOnce && GameSave.Current.EventsCompleted.Contains(AudioIdentifier))
            {
                Debug.Log("event completed contains " + AudioIdentifier);
                // Reuses the running loop and returns. Only when no source is found does it start
                // a new loop, without adding the identifier again since it is already recorded.
                AudioSource src = FindAudioSource();
                if (src != null)
                {
                    src.volume = Mix.Volume;
                    if (Mix != null && Mix.LinearRolloff)
                    {
                        src.rolloffMode = AudioRolloffMode.Linear;
                        src.minDistance = Mix.minRolloffRange;
                        src.maxDistance = Mix.maxRolloffRange;

                        src.spatialBlend = 1;
                        src.dopplerLevel = 0;
                    }
                    src.transform.position = transform.position;
                    return;
                } 
                
                ATR.Remove(AudioIdentifier);
                ATS.Remove(AudioIdentifier);
                audioPlayer.mixedAudio.Clip = GetClip();
                audioPlayer.PlayLoop();
                audioPlayer.mixedAudio.PlayingSource.volume = Mix.Volume;
                if (Mix != null && Mix.LinearRolloff)
                {
                    audioPlayer.mixedAudio.PlayingSource.rolloffMode = AudioRolloffMode.Linear;
                    audioPlayer.mixedAudio.PlayingSource.minDistance = Mix.minRolloffRange;
                    audioPlayer.mixedAudio.PlayingSource.maxDistance = Mix.maxRolloffRange;

                    audioPlayer.mixedAudio.PlayingSource.spatialBlend = 1;
                    audioPlayer.mixedAudio.PlayingSource.dopplerLevel = 0;
                }
            }
        }

    }

    /// <summary>
    /// Acts only when the identifier is recorded; removing it lets a later Start with stopSeamless
    /// off take a first-play branch again.
    /// </summary>
    private void StopSeamlessAudio()
    {
        if (GameSave.Current.EventsCompleted.Contains(AudioIdentifier))
        {
            GameSave.Current.EventsCompleted.Remove(AudioIdentifier);
            AudioSource src = FindAudioSource();
            if (src != null)
            {
                src.Stop();
                Destroy(src.gameObject);
            }
        }
        
    }

    /// <summary>
    /// Only while the current scene is named ScreenTitle does destroying this object clear the
    /// identifier and destroy the shared source; in other scenes the source is left running.
    /// </summary>
    private void OnDestroy()
    {
        if (SceneFader.CurrentSceneName == "ScreenTitle" && GameSave.Current.EventsCompleted.Contains(AudioIdentifier))
        {
            GameSave.Current.EventsCompleted.Remove(AudioIdentifier);
            AudioSource src = FindAudioSource();
            if (src != null)
            {
                src.Stop();
                Destroy(src.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Finds the source by the name Audio_ plus the clip name, so clip Theme gives Audio_Theme,
    /// using the same alt-clip choice as GetClip. GameObject.Find returns only an active object and
    /// the first match; a missing object or AudioSource gives null.
    /// </summary>
    private AudioSource FindAudioSource()
    {
        GameObject audioObject;
        switch (scene)
        {
            case WhatScene.DiningAreaFuture:
                if (SingletonMB<AudioManager>.Instance.IsDinAreaFutureAltMusicEnabled())
                {
                    audioObject = GameObject.Find("Audio_" + altClip.name);
                }
                else
                {
                    audioObject = GameObject.Find("Audio_" + clipToListen.name);
                }
                break;
            case WhatScene.Ep1DiningAreaPast:
                if (SingletonMB<AudioManager>.Instance.IsDinAreaPastAltMusicEnabled())
                {
                    audioObject = GameObject.Find("Audio_" + altClip.name);
                }
                else
                {
                    audioObject = GameObject.Find("Audio_" + clipToListen.name);
                }
                break;
            case WhatScene.Ep1Arcade:
                if (SingletonMB<AudioManager>.Instance.IsARCAltMusicEnabled())
                {
                    audioObject = GameObject.Find("Audio_" + altClip.name);
                }
                else
                {
                    audioObject = GameObject.Find("Audio_" + clipToListen.name);
                }
                break;
            case WhatScene.School:
                if (SingletonMB<AudioManager>.Instance.IsSCHAltMusicEnabled())
                {
                    audioObject = GameObject.Find("Audio_" + altClip.name);
                }
                else
                {
                    audioObject = GameObject.Find("Audio_" + clipToListen.name);
                }
                break;
            case WhatScene.HoboEnding:
                if (SingletonMB<AudioManager>.Instance.IsHoboEndingMusicEnabled())
                {
                    audioObject = GameObject.Find("Audio_" + altClip.name);
                }
                else
                {
                    audioObject = GameObject.Find("Audio_" + clipToListen.name);
                }
                break;
            case WhatScene.Default:
                audioObject = GameObject.Find("Audio_" + clipToListen.name);
                break;
            default:
                audioObject = GameObject.Find("Audio_" + clipToListen.name);
                break;
        }
        
        
        if (audioObject == null)
        {
            return null;
        }
        
        AudioSource src = audioObject.GetComponent<AudioSource>();

        if (src == null)
            return null;

        return src;
    }

    /// <summary>
    /// Inserts or overwrites both stored values for the disabled sound's identifier, so a
    /// remainingTime of 12.5 is stored and reapplied as the lifetime on the next resume. When
    /// remainingTime is 0 or less, the Done identifier is recorded and both entries are removed. A
    /// one-shot is then not recreated, while a loop restarts without stored values.
    /// </summary>
    private static void OnAudioCleanup(ManagedAudioSource.AudioDestroyInfo info)
    {
        if (!ActiveTimeRemaining.TryAdd(info.identifier, info.remainingTime))
            ActiveTimeRemaining[info.identifier] = info.remainingTime;

        if (!ActiveTimeSrc.TryAdd(info.identifier, info.time))
            ActiveTimeSrc[info.identifier] = info.time;

        if (info.remainingTime <= 0)
        {
            GameSave.Current.EventsCompleted.Add(info.identifierDone);
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, info.identifierDone);
            ActiveTimeRemaining.Remove(info.identifier);
            ActiveTimeSrc.Remove(info.identifier);
        }
    }

    /// <summary>
    /// Waits 0.1 s, then tweens the volume from its current value to 0 over _fadeTime; the source
    /// is neither stopped nor destroyed.
    /// </summary>
    public void FadeOut(float _fadeTime)
    {
        if (!_src)
            return;

        LeanTween.delayedCall(0.1f, () =>
        {
            LeanTween.value(_src.AudioSrc.volume, 0, _fadeTime).setOnUpdate((float val) =>
            {
                _src.AudioSrc.volume = val;
            });
        });
    }
    
    /// <summary>
    /// Same delayed tween, but always up to 1 rather than Mix.Volume.
    /// </summary>
    public void FadeIn(float _fadeInTime)
    {
        if (!_src)
            return;

        LeanTween.delayedCall(0.1f, () =>
        {
            LeanTween.value(_src.AudioSrc.volume, 1, _fadeInTime).setOnUpdate((float val) =>
            {
                _src.AudioSrc.volume = val;
            });
        });
    }

    /// <summary>
    /// Managed source from the last non-seamless Start; null until then.
    /// </summary>
    ManagedAudioSource _src = null;

    /// <summary>
    /// For example, scene School with IsSCHAltMusicEnabled true returns altClip; FindAudioSource
    /// must make the same choice to find the source created from it.
    /// </summary>
    private AudioClip GetClip()
    {
        
        switch (scene)
        {
            case WhatScene.DiningAreaFuture:
                if (SingletonMB<AudioManager>.Instance.IsDinAreaFutureAltMusicEnabled())
                {
                    return altClip;
                }
                else
                {
                    return clipToListen;
                }
            case WhatScene.Ep1DiningAreaPast:
                if (SingletonMB<AudioManager>.Instance.IsDinAreaPastAltMusicEnabled())
                {
                    return altClip;
                }
                else
                {
                    return clipToListen;
                }
            case WhatScene.Ep1Arcade:
                if (SingletonMB<AudioManager>.Instance.IsARCAltMusicEnabled())
                {
                    return altClip;
                }
                else
                {
                    return clipToListen;
                }
            case WhatScene.School:
                if (SingletonMB<AudioManager>.Instance.IsSCHAltMusicEnabled())
                {
                    return altClip;
                }
                else
                {
                    return clipToListen;
                }
            case WhatScene.HoboEnding:
                if (SingletonMB<AudioManager>.Instance.IsHoboEndingMusicEnabled())
                {
                    return altClip;
                }
                else
                {
                    return clipToListen;
                }
            case WhatScene.Default:
                return clipToListen;
            default:
                return clipToListen;
        }
    }

    /// <summary>
    /// Feed GetAttributes; Unscaled is also passed to SetNewLifetime when a remaining lifetime is
    /// restored.
    /// </summary>
    public bool GlobalAudio = true;
    public bool Unscaled = true;

    /// <summary>
    /// Chooses the MixedAudioPlayer path in Start instead of DirectionalAudioSystem.
    /// </summary>
    public bool playSeamless;
    public bool UseAudioLooping;
    /// <summary>
    /// Used only on the seamless path.
    /// </summary>
    public MixedAudioPlayer audioPlayer;
    [Tooltip("Use only if playing seamless audio")]
    public bool stopSeamless;
}
