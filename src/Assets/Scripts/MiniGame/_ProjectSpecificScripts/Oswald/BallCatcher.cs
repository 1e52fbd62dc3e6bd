/*
 * Raises OnStayedForLong once when something stays in range for duration seconds, 5 by default;
 * entering restarts the timer and leaving re-arms the event.
 */
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;

public class BallCatcher : MonoBehaviour
{
    public Timer timer;
    public float duration = 5;
    public UnityEvent OnStayedForLong;
    public bool inRange;
    public bool invoked;

    public void OnEnteredRange()
    {
        inRange = true;
        timer.Reset();
    }

    public void OnExitRange()
    {
        inRange = false;
        invoked = false;
    }

    private void Start()
    {
        timer = new Timer(duration);
    }

    void Update()
    {
        // invoked limits this to one invocation per stay.
        if (inRange && !timer.Run() && !invoked)
        {
            OnStayedForLong?.Invoke();
            invoked = true;
        }
    }
}
