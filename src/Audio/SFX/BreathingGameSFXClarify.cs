/*
 * Pans and fades an AudioSource for a breathing game. Four methods start a coroutine that lerps
 * stereo pan and volume over lerpDuration seconds between fixed endpoints, such as from the left
 * edge at 0.2 volume to the centre at 0.9. Two other methods set pan or volume instantly. The
 * smooth path re-fetches the source from goAudioSrc's children each time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreathingGameSFXClarify : MonoBehaviour
{
    public float lerpDuration = 2f;

    float timeElapsed;

    [SerializeField] private GameObject goAudioSrc;
    [SerializeField] private AudioSource audioSrc;
    

    private IEnumerator SmoothChange(float startVal, float targetVal, float startVol, float targetVol)
    {
        if(goAudioSrc.GetComponentInChildren<AudioSource>() != null)
        {
            audioSrc = goAudioSrc.GetComponentInChildren<AudioSource>();
        }

        // timeElapsed is a field shared by all coroutines, so starting another change while one
        // runs resets the clock both of them read.
        timeElapsed = 0f;
        // The loop exits before t reaches 1, so the values end close to the targets, not on them.
        // For example, with a duration of 2 and 0.5-second frames, t goes 0, 0.25, 0.5, 0.75.
        while(timeElapsed < lerpDuration)
        {
            audioSrc.panStereo = Mathf.Lerp(startVal, targetVal, timeElapsed / lerpDuration);
            audioSrc.volume = Mathf.Lerp(startVol, targetVol, timeElapsed / lerpDuration);
            timeElapsed += Time.deltaTime;
            yield return null;
        }
    }

    public void StaticChangeStereoPan(float val)
    {
        audioSrc.panStereo = val;
    }

    public void StaticChangeVolume(float val)
    {
        audioSrc.volume = val;
    }

    public void FromLeftToMiddle()
    {
        StartCoroutine(SmoothChange(-1f, 0f, 0.2f, 0.9f));
    }

    public void FromRightToMiddle()
    {
        StartCoroutine(SmoothChange(1f, 0f, 0.2f, 0.9f));
    }

    public void FromMiddleToLeft()
    {
        StartCoroutine(SmoothChange(0f, -1f, 0.9f, 0.2f));
    }

    public void FromMiddleToRight()
    {
        StartCoroutine(SmoothChange(0f, 1f, 0.9f, 0.2f));
    }
}
