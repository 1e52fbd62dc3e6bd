/*
 * Watches the current AI action of the BonnieController singleton. It raises OnTryingToUseDoor
 * when the action becomes TryingToUseDoor, then OnStopTryingToUseDoor when it changes to anything
 * else, with one such pair armed per enable.
 */
using ZALRIVAN;
using ZALRIVAN.AI;
using UnityEngine;
using UnityEngine.Events;

public class AutoTryingToUseDoor : MonoBehaviour
{
    [SerializeField] protected UnityEvent OnTryingToUseDoor;
    [SerializeField] protected UnityEvent OnStopTryingToUseDoor;

    protected void OnEnable()
    {
        this.InvokeDelayed(
            new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.GetCurrentAction == AIActions.TryingToUseDoor),
            () =>
            {
                if (SingletonMB<BonnieController>.Instance is not null)
                {
                    OnTryingToUseDoor?.Invoke();

                    // The stop wait is nested so it starts only after the start event. If the
                    // singleton is missing, the condition stays false, so the wait keeps going
                    // instead of firing.
                    this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.GetCurrentAction != AIActions.TryingToUseDoor), 
                        () => {
                            OnStopTryingToUseDoor?.Invoke();
                        });
                }
            });
    }
}
