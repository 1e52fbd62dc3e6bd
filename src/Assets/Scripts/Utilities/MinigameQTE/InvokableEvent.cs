/*
 * Exposes a UnityEvent through a parameterless method so other callers can fire it.
 */
using UnityEngine;
using UnityEngine.Events;

public class InvokableEvent : MonoBehaviour
{
    public UnityEvent E;
    public void CallEvent() => E?.Invoke();
}
