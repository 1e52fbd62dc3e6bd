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

    public Timer DelayTimer => delayTimer ??= new Timer(navigationDelaySeconds, 1f, false);
}
