/*
 * Invokes the inspector-assigned UnityEvent each time this object is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnEnableEvent : MonoBehaviour
{
    [SerializeField] private UnityEvent onEnableEvents;

    private void OnEnable()
    {
        onEnableEvents?.Invoke();
    }
}
