/*
 * Fires onActivation on each frame the component updates while its GameObject is self-active.
 */
using UnityEngine;
using UnityEngine.Events;

public class DisableOnEnable : MonoBehaviour
{
    private void Update()
    {
        if (gameObject.activeSelf)
        {
            onActivation.Invoke();
        }
    }

    public UnityEvent onActivation;
}
