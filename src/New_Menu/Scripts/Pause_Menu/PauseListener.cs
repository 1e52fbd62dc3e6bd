/*
 * Forwards the PauseMenu singleton's pause and unpause events to inspector UnityEvents. It
 * subscribes in Awake and unsubscribes in OnDestroy, so the singleton must exist by this Awake.
 */
using UnityEngine;
using UnityEngine.Events;

public class PauseListener : MonoBehaviour
{
    [SerializeField] private UnityEvent OnPause;
    [SerializeField] private UnityEvent OnUnPause;

    private void Awake()
    {
        SingletonMB<PauseMenu>.Instance.OnPause += OnPauseMenuPause;
        SingletonMB<PauseMenu>.Instance.OnUnPause += OnPauseMenuUnPause;
    }

    private void OnDestroy()
    {
        SingletonMB<PauseMenu>.Instance.OnPause -= OnPauseMenuPause;
        SingletonMB<PauseMenu>.Instance.OnUnPause -= OnPauseMenuUnPause;
    }

    void OnPauseMenuPause()
    {
        OnPause?.Invoke();
    }
    
    void OnPauseMenuUnPause()
    {
        OnUnPause?.Invoke();
    }
}
