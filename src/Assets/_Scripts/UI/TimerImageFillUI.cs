/*
 * An Image whose fill drains from full to empty as its Timer runs for Duration. Play fires
 * OnTimerBegin, and OnTimerEnd fires once when the timer stops running.
 */
using UnityEngine;
using UnityEngine.UI;
using LazyMagic.LazyClasses;
using UnityEngine.Events;

public class TimerImageFillUI : Image
{
    const float DEFAULT_DURATION = 1f;
    public float Duration = DEFAULT_DURATION;
    public bool PlayOnAwake;

    Timer timer;
    /// <summary>
    /// Set when OnTimerEnd fires and cleared by Play, so the end event fires once per run.
    /// </summary>
    bool endInvoked;

    public UnityEvent OnTimerBegin;
    public UnityEvent OnTimerEnd;
    public void Play()
    {
        timer.Reset();
        endInvoked = false;
        OnTimerBegin?.Invoke();
    }

    protected override void Awake()
    {
        base.Awake();
        timer = new Timer(Duration, DEFAULT_DURATION, false);
        if (PlayOnAwake)
        {
            timer.ResetAndSimulateRun();
        }
        else
        {
            timer.Expire();
        }
    }

    protected virtual void Update()
    {
        // Fill is 1 minus the timer's normalized elapsed time, so 0.25 elapsed shows 0.75 of the
        // image.
        fillAmount = 1f - timer.normalizedElapsed;
        
        if (!timer.Run()) {
            if (!endInvoked)
            {
                endInvoked = true;
                OnTimerEnd?.Invoke();
            }
        }
    }
}
