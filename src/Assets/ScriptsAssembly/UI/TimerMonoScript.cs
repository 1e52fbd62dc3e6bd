/*
 * Runs a Timer and reports its start and end through UnityEvents. Update disables the component
 * once Run stops returning true, so it does no per-frame work while idle.
 */
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;

public class TimerMonoScript : MonoBehaviour
{
    private Timer timer;

    private float timeLeft => timer == null ? 0 : timer.timeRemaining;

    public void StartTimer(float seconds)
    {
        timer = new Timer(seconds,1f);
        // OnTimerStarted fires only when the component was idle. Calling StartTimer while running
        // replaces the timer without raising the event.
        if (this.enabled == false)
        {
            OnTimerStarted?.Invoke();
            this.enabled = true;
        }
        
    }
    public void StopTimer()
    {
       timer?.Expire();
    }


    private void Update()
    {
        if (timer == null || timer.Run()) return;
        this.enabled = false;
        OnTimerEnded?.Invoke();
    }

    public UnityEvent OnTimerStarted; 

    public UnityEvent OnTimerEnded;
}
