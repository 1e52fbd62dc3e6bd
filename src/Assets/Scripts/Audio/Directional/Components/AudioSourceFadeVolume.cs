/*
 * Fades the assigned AudioSource linearly to silence over fadeTime seconds, stops it, then
 * restores its starting volume.
 */
using System.Collections;
using UnityEngine;

public class AudioSourceFadeVolume : MonoBehaviour
{
    public AudioSource src;
    public void FadeOut(float fadeTime)
    {
        StartCoroutine(FadeOut(src, fadeTime));
    }
    private IEnumerator FadeOut(AudioSource audioSource, float FadeTime)
    {
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0)
        {
            // Each frame removes a share of the start volume, so a start of 0.8 with FadeTime 2
            // loses 0.4 per second.
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;

            yield return null;
        }

        audioSource.Stop();
        audioSource.volume = startVolume;
    }
}
