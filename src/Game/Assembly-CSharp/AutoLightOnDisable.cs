/*
 * On each enable, waits until the target Light2D component is disabled, then fires
 * OnTargetDisabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;

public class AutoLightOnDisable : MonoBehaviour
{
    [SerializeField]
    private Light2D target;

    [SerializeField]
    private UnityEvent OnTargetDisabled;

    private void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => !target.enabled), () => OnTargetDisabled?.Invoke());
    }
}
