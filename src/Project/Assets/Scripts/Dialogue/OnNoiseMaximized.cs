/*
 * When enabled, waits until the noise system reports maximized noise, or until no NoiseSystem
 * instance is found, then invokes a serialized event.
 */
using TMPro;
using UnityEngine;
using NoxLibrary;
using UnityEngine.Serialization;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnNoiseMaximized : MonoBehaviour
{
    [SerializeField] UnityEvent OnNoiseMaximizedEvent;

    private void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => {
            return SingletonMB<NoiseSystem>.Instance?.NoiseMaximized ?? true;
        }), ()=> {
            OnNoiseMaximizedEvent?.Invoke();
        });
    }
}
