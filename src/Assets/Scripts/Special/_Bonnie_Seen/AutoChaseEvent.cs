/*
 * Fires UnityEvents when the BonnieController singleton starts or stops being in chase or search
 * mode. By default, each enable waits once for either mode to begin and invokes OnChase. It then
 * waits for both modes to end and invokes OnChaseEnded. With enableExtendedBehavior, a coroutine
 * repeats that cycle without end, and isChasing keeps each start and end event to one call per
 * cycle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AutoChaseEvent : MonoBehaviour {
    [SerializeField] protected UnityEvent OnChase;
    [SerializeField] protected UnityEvent OnChaseEnded;

    [SerializeField] private bool enableExtendedBehavior;

    private bool isChasing;
    
    protected void OnEnable() {

        if (enableExtendedBehavior) {
            // The early return keeps the one-shot waits below from also being set up.
            StartCoroutine(ChaseEventCoroutine());
            return;
        }
        
        //Chase and don't chase and chase logic
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && (SingletonMB<BonnieController>.Instance.IsChasingMode || SingletonMB<BonnieController>.Instance.IsSearchingMode)), () => {
            OnChase?.Invoke();
            //End Chase, return to the previous state
            this.InvokeDelayed( new WaitUntil(() => SingletonMB<BonnieController>.Instance && (!SingletonMB<BonnieController>.Instance.IsChasingMode && !SingletonMB<BonnieController>.Instance.IsSearchingMode)), () => {
                OnChaseEnded?.Invoke();
            });
        });
    }

    IEnumerator ChaseEventCoroutine() {
        while (true) {
            // Each wait also checks that the instance exists, so while there is no controller it
            // simply keeps waiting.
            yield return new WaitUntil(() => SingletonMB<BonnieController>.Instance && (SingletonMB<BonnieController>.Instance.IsChasingMode || SingletonMB<BonnieController>.Instance.IsSearchingMode));
            if (!isChasing) {
                OnChase?.Invoke();
                isChasing = true;
            }
            yield return new WaitUntil( () => SingletonMB<BonnieController>.Instance && (!SingletonMB<BonnieController>.Instance.IsChasingMode && !SingletonMB<BonnieController>.Instance.IsSearchingMode));
            if (isChasing) {
                OnChaseEnded?.Invoke();
                isChasing = false;
            }
        }
    }
}
