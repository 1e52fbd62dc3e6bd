/*
 * Fires OnLure once the BonnieController singleton exists and enters luring mode, then OnLureEnded
 * once it leaves luring mode; each enable arms one such pair.
 */
using ZALRIVAN;
using UnityEngine;
using UnityEngine.Events;

public class AutoLureEvent : MonoBehaviour
{
    [SerializeField] protected UnityEvent OnLure;
    [SerializeField] protected UnityEvent OnLureEnded;

    protected void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.IsLuringMode), () =>
        {
            if (SingletonMB<BonnieController>.Instance is not null)
            {
                OnLure?.Invoke();
                // This wait is registered only after OnLure has fired, so OnLureEnded cannot come
                // before it.
                this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.IsLuringMode), () =>
                {
                    OnLureEnded?.Invoke();
                });
            }
        });
    }
}
