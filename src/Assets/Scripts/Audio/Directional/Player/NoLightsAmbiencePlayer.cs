/*
 * Drives two looping ambiences from scene loads and world events. Each loaded scene re-evaluates
 * subscriptions: scenes whose name contains "Past" hook the generator events, other scenes unhook
 * them, and the lights event is always unhooked and then rehooked. Generator off plays the
 * pizAmbience loop and generator on fades it out. Lights off plays oshAmbience and lights on fades
 * it out. Scene names containing Future, ScreenGameOver, TitleScreen or Cine stop pizAmbience
 * through SlowDestroyActiveSound instead of the fade-properties variant.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NoLightsAmbiencePlayer : MonoBehaviour
{
    public MixedAudioPlayer pizAmbience;
    public MixedAudioPlayer oshAmbience;
    void OnSceneLoad(Scene scene, LoadSceneMode sceneMode)
    {
        if (scene.name.Contains("Past"))
        {
            SubscribeToGenerator(true);
        }
        else
        {
            SubscribeToGenerator(false);
        }
        // Removing before adding keeps a single PlayOSHAmbience handler attached, however many
        // scenes load.
        SubscribeToLight(false);
        SubscribeToLight(true);
        if(scene.name.Contains("Future"))
        {
            StopAmbienceImediately();
        }
        if(scene.name.Contains("ScreenGameOver"))
        {
            StopAmbienceImediately();
        }
        if(scene.name.Contains("TitleScreen"))
        {
            StopAmbienceImediately();
        }
        if(scene.name.Contains("Cine"))
        {
            StopAmbienceImediately();
        }
    }
    /// <summary>
    /// Scene-load handling only runs while this component is enabled.
    /// </summary>
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoad;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoad;
    }
    void PlayAmbience()
    {
        pizAmbience.PlayLoop();
    }

    void PlayOSHAmbience(bool isLightsOn)
    {
        if(!isLightsOn)
        {
            oshAmbience.PlayLoop();
        }
        else
        {
            StopOSHAmbience();
        }
    }

    void StopAmbience()
    {
        pizAmbience.SlowDestroyActiveSoundFadeProperties();
    }
    void StopAmbienceImediately()
    {
        pizAmbience.SlowDestroyActiveSound();
    }

    void StopOSHAmbience()
    {
        oshAmbience.SlowDestroyActiveSoundFadeProperties();
    }

    void SubscribeToGenerator(bool subscribe)
    {
        if (subscribe)
        {
            // Without a GeneratorSystem instance, nothing is hooked or unhooked.
            if (SingletonMB<GeneratorSystem>.Instance)
            {
                SingletonMB<GeneratorSystem>.Instance.OnGeneratorOff += PlayAmbience;
                SingletonMB<GeneratorSystem>.Instance.OnGeneratorOn += StopAmbience;
                // If the generator is already inactive when hooking up, the ambience starts right
                // away instead of waiting for an off event.
                if (!SingletonMB<GeneratorSystem>.Instance.m_IsActive)
                {
                    PlayAmbience();
                }
            }
        }
        else
        {
            if (SingletonMB<GeneratorSystem>.Instance)
            {
                SingletonMB<GeneratorSystem>.Instance.OnGeneratorOff -= PlayAmbience;
                SingletonMB<GeneratorSystem>.Instance.OnGeneratorOn -= StopAmbience;
            }
        }
    }
    void SubscribeToLight(bool subscribe)
    {
        if (subscribe)
        {
            if (SingletonMB<LocationManager>.Instance)
            {
                SingletonMB<LocationManager>.Instance.isLightsOn += PlayOSHAmbience;
            }
        }
        else
        {
            if (SingletonMB<LocationManager>.Instance)
            {
                SingletonMB<LocationManager>.Instance.isLightsOn -= PlayOSHAmbience;
            }
        }
    }
}
