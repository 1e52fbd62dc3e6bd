/*
 * On each enable, invokes OnChased when the Bonnie controller singleton is in chasing mode.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoEventIfChased : MonoBehaviour
{
    [SerializeField] private UnityEvent OnChased;

    protected void OnEnable()
    {
        if (SingletonMB<BonnieController>.Instance.IsChasingMode)
        {
            OnChased?.Invoke();
        }
    }


}
