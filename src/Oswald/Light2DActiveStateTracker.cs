/*
 * Polls a Light2D every frame and fires OnLightEnabled or OnLightDisabled only when its enabled
 * flag changes, starting from its state at Start, so the initial state raises no event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;

public class Light2DActiveStateTracker : MonoBehaviour {
    public UnityEvent OnLightEnabled, OnLightDisabled;
    public Light2D TrackedLight;

    private bool isEnabled;

    private void Start() {
        isEnabled = TrackedLight.enabled;
    }

    private void Update() {
        if (TrackedLight.enabled && !isEnabled) {
            isEnabled = true;
            OnLightEnabled?.Invoke();
        }
        else if (!TrackedLight.enabled && isEnabled) {
            isEnabled = false;
            OnLightDisabled?.Invoke();
        }
    }
}
