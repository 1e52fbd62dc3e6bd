/*
 * Fires separate UnityEvents for BonnieController's chase and search modes after the object is
 * enabled. The chase start is awaited first. Inside its callback, waits for the chase end and for
 * a search start are set up. Each condition also requires the controller instance to exist.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoChaseEventV2 : MonoBehaviour {
    [SerializeField] protected UnityEvent OnChase;
    [SerializeField] protected UnityEvent OnChaseEnded;
    [SerializeField] protected UnityEvent OnSearch;
    [SerializeField] protected UnityEvent OnSearchEnded;
    
    protected void OnEnable() {
        //Chase and don't chase and chase logic
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsChasingMode), () => {
            OnChase?.Invoke();
            //End Chase, return to the previous state
            this.InvokeDelayed( new WaitUntil(() => SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.IsChasingMode), () => {
                OnChaseEnded?.Invoke();
            });
            
            // This wait is set up only after OnChase fires, so search events are watched for only
            // once a chase has begun. OnSearchEnded is likewise awaited only after OnSearch fires.
            this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsSearchingMode), () => {
                OnSearch?.Invoke();
                //End Search, return to the previous state
                this.InvokeDelayed( new WaitUntil(() => SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.IsSearchingMode), () => {
                    OnSearchEnded?.Invoke();
                });
            });
        });
    }
}
