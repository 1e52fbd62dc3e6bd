/*
 * Runs settings initialization in Start, then raises OnSettingsInitialized so listeners see the
 * initialized settings.
 */
using UnityEngine;
using UnityEngine.Events;

public class SettingsInitializer : MonoBehaviour
{
    [SerializeField] UnityEvent OnSettingsInitialized;
    private void Start()
    {
        FNAFSettings.Initialize();
        OnSettingsInitialized?.Invoke();
    }
}
