/*
 * Forwards LocationManager's OnRoomLoaded to a UnityEvent. It subscribes on enable and
 * unsubscribes on disable, each deferred until a LocationManager instance exists.
 */
using UnityEngine;
using UnityEngine.Events;

public class RoomLoadedListener : MonoBehaviour
{
    public UnityEvent OnRoomLoaded;


    private void OnRoomLoadedInvoke() => OnRoomLoaded?.Invoke();

    // Events
    private void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance), () =>
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded += OnRoomLoadedInvoke;
        });

    }

    private void OnDisable()
    {
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance), () =>
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded -= OnRoomLoadedInvoke;
        });
    }

}
