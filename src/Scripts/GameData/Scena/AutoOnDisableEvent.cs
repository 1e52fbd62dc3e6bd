// The game's own missing class: runs an event when its object is disabled, unless told to skip it once.
using UnityEngine;
using UnityEngine.Events;

public class AutoOnDisableEvent : MonoBehaviour
{
    public UnityEvent OnDisabled;

    bool skipNext;

    // When true, the next disable passes without running the event.
    public void SetDisableEvent(bool skip) => skipNext = skip;

    void OnDisable()
    {
        if (skipNext)
        {
            skipNext = false;
            return;
        }
        OnDisabled?.Invoke();
    }
}
