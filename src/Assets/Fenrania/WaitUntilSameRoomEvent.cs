/*
 * Each time this component is enabled, it waits until a BonnieController instance exists and
 * reports IsSameRoom, then invokes OnSameRoomEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class WaitUntilSameRoomEvent : MonoBehaviour
{
    public UnityEvent OnSameRoomEvent;

    private void OnEnable()
    {
        // The instance is checked before IsSameRoom is read, so the wait simply continues while no
        // controller exists.
        UnityEngineExtensions.InvokeDelayed(this, new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsSameRoom),()=>OnSameRoomEvent?.Invoke());
    }

}
