/*
 * On enable, and only when a LocationManager exists, fires OnCCTVActive while a room is visible
 * under the CCTV room load type. It can also require UniqueString to be among the save's completed
 * events.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoIfCCTVActive : MonoBehaviour
{
    public float delay;
    public UnityEvent OnCCTVActive;

    public bool Wait;

    public bool Unique;
    public string UniqueString;

    private void OnEnable()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            // Wait mode ignores delay. It waits until the load type is CCTV and the SceneFader has
            // finished loading, then checks only the visible room and the Unique condition.
            if (Wait)
            {
                this.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance != null &&
                LocationManager.RoomLoadType == ZALRIVAN.RoomLoadType.CCTV &&
                SingletonMB<SceneFader>.Instance != null &&
                !SingletonMB<SceneFader>.Instance.LoadingScene), 
                
                () => {
                    // With Unique off, any visible room is enough. With Unique on, UniqueString
                    // must already be in EventsCompleted.
                    if (SingletonMB<LocationManager>.Instance.VisibleRoom != null && (!Unique || (Unique && GameSave.Current.EventsCompleted.Contains(UniqueString))))
                    {
                        OnCCTVActive?.Invoke();
                    }
                });
                return;
            }
            // Otherwise it waits delay seconds and checks once, load type included. If that check
            // fails, nothing retries until the next enable.
            this.InvokeDelayed(delay, 
                () => {
                    if (SingletonMB<LocationManager>.Instance.VisibleRoom != null && LocationManager.RoomLoadType == ZALRIVAN.RoomLoadType.CCTV)
                    {
                        if (!Unique || (Unique && GameSave.Current.EventsCompleted.Contains(UniqueString)))
                        {
                            OnCCTVActive?.Invoke();
                        }
                    }
                });
        }
    }
}
