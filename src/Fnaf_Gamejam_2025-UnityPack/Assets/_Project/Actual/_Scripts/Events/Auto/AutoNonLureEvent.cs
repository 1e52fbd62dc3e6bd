/*
 * Fires OnNonLure once per enable, as soon as the BonnieController singleton exists and is not in
 * luring mode, which can be immediately.
 */
using ZALRIVAN;
using UnityEngine;
using UnityEngine.Events;

public class AutoNonLureEvent : MonoBehaviour
{
    [SerializeField] protected UnityEvent OnNonLure;

    protected void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.IsLuringMode), () =>
        {
            if (SingletonMB<BonnieController>.Instance is not null)
            {
                OnNonLure?.Invoke();
            }
        });
    }
}
