/*
 * Fires the UnityEvent configured in the inspector whenever InvokeEvent is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class InspectorButtonEvent : MonoBehaviour
{
    [SerializeField] private UnityEvent EventsToBeInvoked;

    public void InvokeEvent()
    {
        EventsToBeInvoked?.Invoke();
    }
}
