/*
 * Drives audio for the Lead Them minigame. Every frame it reads the minigame manager's
 * childCounter and fires the UnityEvent that matches it. PlaySequential steps through a list of
 * footstep clips on the MixedAudioPlayer found in Start, so Start must run before any
 * PlaySequential call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LeadThemAudioManager : MonoBehaviour
{
    private void Start()
    {
        this.mPlayer = base.GetComponent<MixedAudioPlayer>();
    }

    /// <summary>
    /// Each event fires on every frame the counter holds its value, not once per change. Counter
    /// values outside 1 to 6 fire nothing.
    /// </summary>
    private void Update()
    {
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 1)
        {
            this.onChild1Get?.Invoke();
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 2)
        {
            this.onChild2Get?.Invoke();
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 3)
        {
            this.onChild3Get?.Invoke();
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 4)
        {
            this.onChild4Get?.Invoke();
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 5)
        {
            this.onChild5Get?.Invoke();
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 6)
        {
            this.onChild6Get?.Invoke();
        }
    }

    /// <summary>
    /// Plays the clips in a loop. With three clips, successive calls play index 0, 1, 2, and then
    /// wrap to 0, because i is reset when it reaches Count.
    /// </summary>
    public void PlaySequential()
    {
        if (this.i == this.sequentialFootsteps.Count)
        {
            this.i = 0;
        }
        this.mPlayer.mixedAudio.Clip = this.sequentialFootsteps[this.i];
        this.mPlayer.PlayAudio();
        this.i++;
    }

    /// <summary>
    /// Index of the next footstep clip, kept between calls so the sequence continues.
    /// </summary>
    private int i;

    private MixedAudioPlayer mPlayer;

    [SerializeField]
    private List<AudioClip> sequentialFootsteps;

    /// <summary>
    /// Wired in the Inspector; fired while childCounter equals 1, and likewise for the five events
    /// below.
    /// </summary>
    [SerializeField]
    private UnityEvent onChild1Get;

    [SerializeField]
    private UnityEvent onChild2Get;

    [SerializeField]
    private UnityEvent onChild3Get;

    [SerializeField]
    private UnityEvent onChild4Get;

    [SerializeField]
    private UnityEvent onChild5Get;

    [SerializeField]
    private UnityEvent onChild6Get;
}
