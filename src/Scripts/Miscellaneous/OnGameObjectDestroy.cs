/*
 * Raises an inspector-assigned event when the object is destroyed; the ?. skips a null event.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnGameObjectDestroy : MonoBehaviour
{
    public UnityEvent OnGameObjectDestroyEvent;
    private void OnDestroy()
    {
        OnGameObjectDestroyEvent?.Invoke();
    }
}
