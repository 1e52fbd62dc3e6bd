/*
 * Wraps a pooled AudioSource with an optional Timer lifetime. Update runs the timer; once it stops
 * and the clip is no longer playing, DoCleanup returns the object to DirectionalAudioSystem's
 * ManagedPool and fires OnExpirationEvent once. Disabling reports identifiers, remaining lifetime
 * and sample position through OnDisableEvent. Looping pauses the lifetime.
 */
using LazyMagic.LazyClasses;
using System;
using UnityEngine;

public class ManagedAudioSource : MonoBehaviour
{
    public string Identifier; // Unique IDs for users. example **BG_01**
    private Timer m_lifetime;
    [SerializeField] private AudioSource m_audioSrc;
    [SerializeField] private Transform m_icon; // Icon for map
    public float Time;

    public Action OnExpirationEvent; // Event that is called when sound is certain amount of time

    public Action<AudioDestroyInfo> OnDisableEvent; // Event that is called when sound is disabled

    public struct AudioDestroyInfo
    {
        public string identifier;
        public string identifierDone;
        public float remainingTime;
        public int time;
    }

    public string AudioIdentifier;
    public string DoneAudioIdentifier;
    public AudioSource AudioSrc { get => m_audioSrc; }
    public Timer Lifetime { get => m_lifetime; }
    public Transform Icon { get => m_icon; }

    public void SetNewLifetime(float lifetime)
    {
        m_lifetime = new Timer(lifetime, 1, false);
    }

    public void SetNewLifetime(float lifetime, bool unscaled)
    {
        // The third Timer argument picks unscaled time; the overload above always passes false.
        m_lifetime = new Timer(lifetime, 1, unscaled);
    }

    public void SetNoLifetime()
    {
        m_lifetime = null;
    }

    public void SetLoop(bool flag)
    {
        if (m_audioSrc)
        {
            m_audioSrc.loop = flag;
        }
        if (m_lifetime != null)
        {
            // Speed 0 freezes the lifetime while looping, so a looping sound never expires by
            // timer. Turning looping off sets the speed back to 1.
            m_lifetime.SetSpeed(flag ? 0 : 1);
        }
    }

    private void OnEnable()
    {
        
    }

    private void OnDisable()
    {
        // remainingTime is 0 when there is no clip or no lifetime. time is the AudioSource's
        // sample position, not seconds.
        OnDisableEvent?.Invoke(new AudioDestroyInfo { identifier = AudioIdentifier, identifierDone = DoneAudioIdentifier, remainingTime = AudioSrc.clip == null || Lifetime == null ? 0 : Lifetime.timeRemaining, time = AudioSrc.timeSamples });
        Time = 0;
    }

    public void DoCleanup()
    {
        DoCleanupWithoutEvent();
        // Cleanup runs first, so handlers see the source already pooled. The event is then cleared
        // so it fires only once.
        OnExpirationEvent?.Invoke();
        OnExpirationEvent = null;
    }

    public void DoCleanupWithoutEvent(bool ClearEvent = false)
    {
        // The clip and sample position are reset before SetActive(false), so the OnDisable
        // triggered below reports remainingTime 0 and time 0.
        AudioSrc.clip = null;
        AudioSrc.timeSamples = 0;
        AudioSrc.Stop();
        if (Lifetime != null)
        {
            Lifetime.Reset();
        }
        gameObject.SetActive(false);
        if (SingletonMB<DirectionalAudioSystem>.Instance)
        {
            // Returns to the pool only when DirectionalAudioSystem exists. Otherwise the object is
            // just deactivated.
            SingletonMB<DirectionalAudioSystem>.Instance.ManagedPool.Add(this);
            transform.SetParent(SingletonMB<DirectionalAudioSystem>.Instance.transform);
        }
        if (ClearEvent)
        {
            OnExpirationEvent = null;
        }
    }

    /// <summary>
    /// Active means not currently in the pool.
    /// </summary>
    public bool IsActive()
    {
        return !SingletonMB<DirectionalAudioSystem>.Instance.ManagedPool.Contains(this);
    }


    protected void Update()
    {
        // When Run returns false but audio is still playing, cleanup waits for a later frame. Time
        // is only refreshed when there is no lifetime or the timer is still running.
        if (m_lifetime != null && m_lifetime.Run() == false)
        {
            if (AudioSrc.isPlaying == false)
            {
                DoCleanup();
                return;
            }
        }
        else if (AudioSrc)
        {
            if (AudioSrc.isPlaying)
            {
                Time = AudioSrc.timeSamples;
            }
        }
    }
}
