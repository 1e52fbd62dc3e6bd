/*
 * On each enable, invokes OnBonnieIdle if a Bonnie controller singleton exists and is idle.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoIfBonnieIdle : MonoBehaviour
{
    [SerializeField] private UnityEvent OnBonnieIdle;
    private void OnEnable()
    {
        var bonnie = SingletonMB<BonnieController>.Instance;
        if (bonnie is not null && bonnie.IsIdleMode) { OnBonnieIdle?.Invoke(); }
    }

}
