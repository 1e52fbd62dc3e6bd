/*
 * Plays fake scare sounds and level-based ambient loops. PlayFakeSFX starts a coroutine that picks
 * a random bank entry whose level is at or below the given level, avoiding the last one played
 * when more than one qualifies. It waits between MinDelay and MaxDelay seconds, then plays the
 * clip with a random stereo pan. PlayLoops starts each loop at or below the level and fades out
 * the rest over 5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InsanitySystemFakeSFXHandler : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private float MinDelay;

    [SerializeField]
    private float MaxDelay = 10f;

    [Header("Fake SFX")]
    [SerializeField]
    private List<InsanitySFX> _soundBank;

    [Header("Insanity Loops")]
    [SerializeField]
    private List<InsanityLoop> _audioPlayers;

    [SerializeField]
    private AudioSource audioSource;

    private int _lastPlayed;

    private void Start()
    {
        // The value -1 matches no index, so the first pick is unrestricted.
        _lastPlayed = -1;
    }

    public void PlayFakeSFX(InsanityLevels level)
    {
        StartCoroutine(PlayingSFX(level));
    }

    public void PlayLoops(InsanityLevels level)
    {
        for (int i = 0; i < _audioPlayers.Count; i++)
        {
            if (_audioPlayers[i].level <= level)
            {
                _audioPlayers[i].audioPlayer.PlayLoop();
            }
            else
            {
                _audioPlayers[i].audioPlayer.SlowDestroyActiveSound(5f);
            }
        }
    }

    private IEnumerator PlayingSFX(InsanityLevels level)
    {
        int eligibleCount = 0;
        for (int i = 0; i < _soundBank.Count; i++)
        {
            if (_soundBank[i].level <= level)
            {
                eligibleCount++;
            }
        }
        if (eligibleCount == 0)
        {
            yield break;
        }
        int random = Random.Range(0, _soundBank.Count);
        // Redraws once per frame until the index qualifies; the nonzero eligible count guarantees
        // that such an index exists, so the loop ends.
        while ((random == _lastPlayed && eligibleCount > 1) || _soundBank[random].level > level)
        {
            random = Random.Range(0, _soundBank.Count);
            yield return null;
        }
        _lastPlayed = random;
        yield return new WaitForSeconds(Random.Range(MinDelay, MaxDelay));
        audioSource.panStereo = Random.Range(-1f, 1f);
        audioSource.PlayOneShot(_soundBank[random].audioClip);
        Debug.Log("INSANITY SFX: PLAYING " + _soundBank[random].audioClip?.ToString() + " | LEVEL: " + _soundBank[random].level);
    }
}
