/*
 * Runs OnHookCalled once for each time the shared static flag is set: the first hook enabled
 * afterwards consumes the flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class NoxCommandHook : MonoBehaviour
{
    public static bool ConsumableEventHookFlag;
    public UnityEvent OnHookCalled;

    private void OnEnable()
    {
        if (ConsumableEventHookFlag)
        {
            // The flag is cleared before invoking, so other hooks enabled later do not fire for
            // the same setting.
            ConsumableEventHookFlag = false;
            OnHookCalled?.Invoke();
        }
    }
}
