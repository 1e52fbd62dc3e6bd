/*
 * Singleton component that, each by its own flag, can register itself as the instance when enabled
 * and clear the instance to null when disabled.
 */
using EasyUnityInternals;
using UnityEngine;

public class GlobalPromptDisable : SingletonMB<GlobalPromptDisable>
{
    [SerializeField]
    private bool dynamicInstanceOnEnable;
    [SerializeField]
    private bool dynamicInstanceOnDisable;
    private void OnEnable()
    {
        if(dynamicInstanceOnEnable)
        {
            Instance = this;
        }
    }

    private void OnDisable()
    {
        if (dynamicInstanceOnDisable)
        {
            Instance = null;
        }
    }
}
