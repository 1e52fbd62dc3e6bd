/*
 * On enable, fires either the alternate-music or the default-music event, depending on this
 * object's scene setting and the audio manager's check for that scene. Default, and any value with
 * no branch, always fires the default event.
 */
using UnityEngine;
using UnityEngine.Events;

public class AltSeamlessCheck : MonoBehaviour
{
    public UnityEvent OnDefaultMusic; //<= default
    public UnityEvent OnAltMusic; //<= alternate music if conditions are met
    public enum WhatScene {DiningAreaFuture, Ep1DiningAreaPast, School, Ep1Arcade, HoboEnding, Default}
    public WhatScene scene;
    private void OnEnable() {

        // Each inner if has its own else, so the following else-if belongs to the scene
        // comparison. Adding an inner if without an else would attach the next else to it.
        if (scene == WhatScene.DiningAreaFuture)
            if (SingletonMB<AudioManager>.Instance.IsDinAreaFutureAltMusicEnabled())
                OnAltMusic?.Invoke();
            else 
                OnDefaultMusic?.Invoke();

        else if (scene == WhatScene.Ep1DiningAreaPast)
            if (SingletonMB<AudioManager>.Instance.IsDinAreaPastAltMusicEnabled())
                OnAltMusic?.Invoke();
            else
                OnDefaultMusic?.Invoke();

        else if (scene == WhatScene.Ep1Arcade)
            if (SingletonMB<AudioManager>.Instance.IsARCAltMusicEnabled())
                OnAltMusic?.Invoke();
            else 
                OnDefaultMusic?.Invoke();
        
        else if (scene == WhatScene.School)
            if (SingletonMB<AudioManager>.Instance.IsSCHAltMusicEnabled())
            {
                Debug.Log("Alt playin");
                OnAltMusic?.Invoke();
            }
            else
            {
                Debug.Log("Default Playin");
                OnDefaultMusic?.Invoke();
            }

        else if (scene == WhatScene.HoboEnding)
            if (SingletonMB<AudioManager>.Instance.IsHoboEndingMusicEnabled())
                OnAltMusic?.Invoke();
            else
                OnDefaultMusic?.Invoke();

        else if (scene == WhatScene.Default)
            OnDefaultMusic?.Invoke();

        else OnDefaultMusic?.Invoke();
    }
}
