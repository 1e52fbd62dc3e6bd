/*
 * Fires OnTimerEnd once the configured minutes plus seconds pass with no button, key or d-pad
 * press. Start launches the countdown coroutine, and a global input-event hook restarts it on a
 * press, so the event needs an unbroken idle period.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using System.Collections;

public class AFKChecker : MonoBehaviour
{
    public UnityEvent OnTimerEnd = new UnityEvent();

    [SerializeField]
    private float minutes;
    [SerializeField]
    private float seconds;
    private Coroutine NewTimer;
    private InputAction anyInputActionKeyboard;
    private InputAction anyInputActionController;
    [SerializeField]
    private InputActionAsset controls;

    private float timerDuration
    {
        // Read each time a countdown starts, so edits apply from the next restart; 1 minute 30
        // seconds gives 90.
        get { return GetDuration(); }
    }

    private void OnEnable()
    {
        InputSystem.onEvent += AnyKeyInput;
    }

    private void OnDisable()
    {
        InputSystem.onEvent -= AnyKeyInput;
    }

    private void Start()
    {
        NewTimer = StartCoroutine(StartTimer());
    }

    private float GetDuration()
    {
        return (minutes * 60) + seconds;
    }

    private void AnyKeyInput(InputEventPtr eventPtr, InputDevice device)
    {
        // Only state events are inspected, and other event kinds are skipped.
        if (!eventPtr.IsA<StateEvent>())
            return;

        foreach (InputControl control in device.allControls)
        {
            if (control is ButtonControl || control is DpadControl || control is KeyControl)
            {
                if (control.IsPressed())
                {
                    // Swaps the running countdown for a fresh full-length one; the return stops
                    // the scan after the first pressed control.
                    StopCoroutine(NewTimer);
                    NewTimer = StartCoroutine(StartTimer());
                    return;
                }
            }
        }
    }

    private IEnumerator StartTimer()
    {
        yield return new WaitForSeconds(timerDuration);
        OnTimerEnd.Invoke();
    }
}
