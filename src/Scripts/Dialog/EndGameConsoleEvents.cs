/*
 * Wraps two inspector-configured events in public methods that other components can call to fire
 * them.
 */
using UnityEngine;
using UnityEngine.Events;

public class EndGameConsoleEvents : MonoBehaviour
{
    [SerializeField] protected UnityEvent onEnableEvent;
    [SerializeField] protected UnityEvent onDisableEvent;
    public void OnEnableEvent()
    {
        onEnableEvent?.Invoke();
    }

    public void OnDisableEvent()
    {
        onDisableEvent?.Invoke();
    }
}
