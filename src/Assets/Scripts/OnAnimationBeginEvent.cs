/*
 * Forwards a CustomAnimator's action-begin notifications to per-key events. It subscribes on
 * enable, unsubscribes on disable, and fires only during forward playback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class OnAnimationBeginEvent : MonoBehaviour
{
    public CustomAnimator animRef;
    public SerializableDictionary<string, UnityEvent> KeyOnEvents;

    private void OnEnable()
    {
        animRef?.onAnyActionBegin?.AddListener(OnAnimBegin);
    }

    private void OnDisable()
    {
        animRef?.onAnyActionBegin?.RemoveListener(OnAnimBegin);
    }

    //kinda ugly temp specific use, probably conflicts with future logic. please dont abuse.
    public void OnAnimBegin(string key)
    {
        // The event fires only while the animator is playing and not reversed. A key with no entry
        // is ignored.
        if (animRef.IsPlaying && animRef?.PlayInReverse == false && KeyOnEvents != null && KeyOnEvents.TryGetValue(key, out UnityEvent onBegin))
            onBegin?.Invoke();
    }
}
