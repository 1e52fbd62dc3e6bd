/*
 * Shows or hides groups of scene objects with the chase state. Each instance joins the static
 * ActiveEvents list on Start and leaves it on OnDestroy. SetInteractablesChaseState deactivates
 * every listed object not flagged InteractableDuringChase when chased, and reactivates it when
 * not.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManagedEvents : MonoBehaviour
{
    public bool InteractableDuringChase;
    public static List<ManagedEvents> ActiveEvents = new List<ManagedEvents>();

    public static void SetInteractablesChaseState(bool isChased)
    {
        foreach (var activeEvent in ActiveEvents)
        {
            if (activeEvent && !activeEvent.InteractableDuringChase)
            {
                activeEvent.gameObject.SetActive(!isChased);
            }
        }
    }
    
    protected void Start()
    {
        // Registration is tied to Start and OnDestroy, not enable and disable, so a deactivated
        // object stays listed and the static toggle can turn it back on.
        ActiveEvents.Add(this);
        var BC = SingletonMB<BonnieController>.Instance;
        // Objects created while a chase or search is already running hide at once instead of
        // waiting for the next static toggle.
        if (BC is not null && !InteractableDuringChase)
        {
            if (BC.IsChasingMode || BC.IsSearchingMode)
            {
                gameObject.SetActive(false);
            }   
        }
    }
    
    protected void OnDestroy()
    {
        ActiveEvents.Remove(this);
    }
}
