/*
 * When the singleton is destroyed, it fires NP_OnLocationEndedCallback and then clears its
 * listeners, so they do not fire again.
 */
using UnityEngine;
using UnityEngine.Events;

public class ResourceManager : SingletonMB<ResourceManager>
{
    public static UnityEvent NP_OnLocationEndedCallback;
    protected override void OnDestroy()
    {
        base.OnDestroy();
        NP_OnLocationEndedCallback?.Invoke();
        NP_OnLocationEndedCallback?.RemoveAllListeners();
    }
}
