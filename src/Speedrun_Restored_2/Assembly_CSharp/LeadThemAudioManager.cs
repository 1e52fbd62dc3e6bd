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

    private void Update()
    {
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 1)
        {
            UnityEvent unityEvent = this.onChild1Get;
            if (unityEvent != null)
            {
                unityEvent.Invoke();
            }
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 2)
        {
            UnityEvent unityEvent2 = this.onChild2Get;
            if (unityEvent2 != null)
            {
                unityEvent2.Invoke();
            }
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 3)
        {
            UnityEvent unityEvent3 = this.onChild3Get;
            if (unityEvent3 != null)
            {
                unityEvent3.Invoke();
            }
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 4)
        {
            UnityEvent unityEvent4 = this.onChild4Get;
            if (unityEvent4 != null)
            {
                unityEvent4.Invoke();
            }
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 5)
        {
            UnityEvent unityEvent5 = this.onChild5Get;
            if (unityEvent5 != null)
            {
                unityEvent5.Invoke();
            }
        }
        if (SingletonMB<LeadThemMiniGameMamager>.Instance.childCounter == 6)
        {
            UnityEvent unityEvent6 = this.onChild6Get;
            if (unityEvent6 == null)
            {
                return;
            }
            unityEvent6.Invoke();
        }
    }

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

    private int i;

    private MixedAudioPlayer mPlayer;

    [SerializeField]
    private List<AudioClip> sequentialFootsteps;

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
