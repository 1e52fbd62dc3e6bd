/*
 * Fires OnBonnieSearch once the BonnieController singleton exists and is in searching mode, then
 * waits for searching mode to end and fires OnBonnieSearchEnd.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoEventIfSearched : MonoBehaviour
{
    public UnityEvent OnBonnieSearch;
    public UnityEvent OnBonnieSearchEnd;
    
    private void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsSearchingMode), () =>
        {
            OnBonnieSearch?.Invoke();
            // The end wait is set up only after the start fires, so one enable gives at most one
            // start/end pair.
            this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.IsSearchingMode), () => OnBonnieSearchEnd?.Invoke());
        });
    }
}
