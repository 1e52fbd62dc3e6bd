/*
 * Fades out and then destroys the Chase, Lure and SameRoom audio sources when PauseAudioSource is
 * called. isMultipleSFX picks between walking every entry of sfxTypes and handling just sfxType.
 * Each type fetches its source from the AudioManager, BonnieController or GameManager singleton
 * and passes it to FadePauseAudio. The fade runs through the EasySingleton's InvokeDelayed, with
 * the volume lowered inside a WaitUntil predicate until it reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseResume : MonoBehaviour
{
    public bool isMultipleSFX;
    [SerializeField] public BonnieSFXType sfxType;
    /// <summary>
    /// Walked in list order. An empty list does nothing. A repeated type starts a second fade on
    /// the same source, so its volume falls about twice as fast and the slower fade ends on the
    /// null check.
    /// </summary>
    [SerializeField] public List<BonnieSFXType> sfxTypes = new List<BonnieSFXType>();
    public enum BonnieSFXType { Chase, Lure, SameRoom}

    /// <summary>
    /// Hold the last Lure and SameRoom sources fetched; each call overwrites them.
    /// </summary>
    AudioSource lure;
    AudioSource sameRoom;
    /// <summary>
    /// Seconds to fade from volume 1 to 0 or back; a source starting at 0.5 takes about half as
    /// long.
    /// </summary>
    public float fadeTime = 1.0f;

    public void PauseAudioSource()
    {
        if (isMultipleSFX)
        {
            foreach (BonnieSFXType type in sfxTypes)
            {
                switch (type)
                {
                    case BonnieSFXType.Chase:
                        var bonnieChaseSrc = SingletonMB<AudioManager>.Instance?.CachedChasedMusic();
                        FadePauseAudio(bonnieChaseSrc ?? bonnieChaseSrc, fadeTime);
                        break;
                    case BonnieSFXType.Lure:
                        lure = SingletonMB<BonnieController>.Instance?.GetSpringBonnie.luredMusic.mixedAudio.PlayingSource;
                        FadePauseAudio(lure ?? lure, fadeTime);
                        break;
                    case BonnieSFXType.SameRoom:
                        // SameRoom fades only while GameManager reports SpringBonnie and Oswald in
                        // the same room; otherwise that source keeps playing.
                        if (SingletonMB<GameManager>.Instance?.SpringBonnie.currentRoom == SingletonMB<GameManager>.Instance?.Oswald.currentRoom)
                        {
                            sameRoom = SingletonMB<BonnieController>.Instance?.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource;
                            FadePauseAudio(sameRoom ?? sameRoom, fadeTime);
                        }
                        break;
                }
            }
        }
        else
        {
            switch (sfxType)
            {
                case BonnieSFXType.Chase:
                    var bonnieChaseSrc = SingletonMB<AudioManager>.Instance?.CachedChasedMusic();
                    FadePauseAudio(bonnieChaseSrc ?? bonnieChaseSrc, fadeTime);
                    break;
                case BonnieSFXType.Lure:
                    lure = SingletonMB<BonnieController>.Instance?.GetSpringBonnie.luredMusic.mixedAudio.PlayingSource;
                    FadePauseAudio(lure ?? lure, fadeTime);
                    break;
                case BonnieSFXType.SameRoom:
                    if (SingletonMB<GameManager>.Instance?.SpringBonnie.currentRoom == SingletonMB<GameManager>.Instance?.Oswald.currentRoom)
                    {
                        sameRoom = SingletonMB<BonnieController>.Instance?.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource;
                        FadePauseAudio(sameRoom ?? sameRoom, fadeTime);
                    }
                    break;
            }
        }

    }
    

    public void ResumeAudioSource()
    {
        if (isMultipleSFX)
        {
            foreach (BonnieSFXType type in sfxTypes)
            {
                switch (type)
                {
                    case BonnieSFXType.Chase:
                        break;
                    case BonnieSFXType.Lure:
                        if(SingletonMB<BonnieController>.Instance.GetAIState() == BonnieState.Lured)
                        break;
                        break;
                    case BonnieSFXType.SameRoom:
                        if(SingletonMB<BonnieController>.Instance?.CurrentRoom == Oswald.CurrentRoom)
                        break;
                        break;
                }
            }
        }
        else
        {
            switch (sfxType)
            {
                case BonnieSFXType.Chase:
                    break;
                case BonnieSFXType.Lure:
                    if(SingletonMB<BonnieController>.Instance.GetAIState() == BonnieState.Lured)
                    break;
                    break;
                case BonnieSFXType.SameRoom:
                    if(SingletonMB<BonnieController>.Instance?.CurrentRoom == Oswald.CurrentRoom)
                    break;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns without fading when no EasySingleton instance exists. Otherwise the predicate lowers
    /// volume by deltaTime / time each time it is checked. With time 1, a full-volume source at 60
    /// fps loses about 0.017 per frame and reaches zero after about 60 frames. The callback then
    /// zeroes it and destroys the source's whole GameObject. If the source is destroyed first, the
    /// predicate ends and the callback skips it.
    /// </summary>
    private void FadePauseAudio(AudioSource src, float time)
    {
        if (!EasyUnityInternals.EasySingleton.GetInstance)
            return;

        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(
           () =>
           {
               if (src == null)
                   return true;

               return (src.volume -= Time.deltaTime * (1 / time)) <= 0;
           }), () =>
           {
               if (src)
               {
                   src.volume = 0;
                   Destroy(src.gameObject);
               }
           });
    }

    /// <summary>
    /// Mirrors FadePauseAudio upward. With time 2 the volume rises 0.5 per second, so from 0 it
    /// reaches 1 in about 2 s. It is then clamped to 1, and the source is kept.
    /// </summary>
    private void FadeResumeAudio(AudioSource src, float time)
    {
        if (!EasyUnityInternals.EasySingleton.GetInstance)
            return;

        EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(
           () =>
           {
               if (src == null)
                   return true;

               return (src.volume += Time.deltaTime * (1 / time)) >= 1;
           }), () =>
           {
               if (src)
               {
                   src.volume = 1;
               }
           });
    }
}
