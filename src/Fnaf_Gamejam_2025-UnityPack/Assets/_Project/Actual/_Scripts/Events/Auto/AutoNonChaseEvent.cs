/*
 * Fires OnNonChase once per enable, as soon as the BonnieController singleton exists and is not in
 * chasing mode, which can be immediately.
 */
using ZALRIVAN;
using UnityEngine;
using UnityEngine.Events;

public class AutoNonChaseEvent : MonoBehaviour
{
    [SerializeField] protected UnityEvent OnNonChase;

    protected void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<BonnieController>.Instance && !SingletonMB<BonnieController>.Instance.IsChasingMode), () =>
        {
            if (SingletonMB<BonnieController>.Instance is not null)
            {
                OnNonChase?.Invoke();
            }
        });
    }
}
