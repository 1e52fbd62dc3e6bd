// The game's own type: on a menu item, left and right run events (change a setting) instead of moving the selection.
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;

public class ExplicitHorizontalNavigation : MonoBehaviour
{
    public UnityEvent OnLeftEvent;
    public UnityEvent OnRightEvent;

    [Tooltip("Holding left or right repeats the event")]
    public bool AllowHold;

    [Tooltip("After one press, further presses wait for the delay")]
    public bool EnableNavigationDelay;

    [SerializeField] private float navigationDelaySeconds = 0.2f;

    private Timer delayTimer;

    // Counts on unscaled time, so that it also runs in the pause menu; starts expired, and the SelectionManager resets it on each press.
    public Timer DelayTimer
    {
        get
        {
            if (delayTimer == null)
            {
                delayTimer = new Timer(navigationDelaySeconds, 1f, true);
                delayTimer.Expire();
            }
            return delayTimer;
        }
    }

    private void Update()
    {
        DelayTimer.Run();
    }
}
