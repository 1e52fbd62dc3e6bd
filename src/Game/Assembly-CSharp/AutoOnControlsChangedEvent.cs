/*
 * Fires OnKeyboardActive or OnGamepadActive to match the current control scheme. It does this once
 * at Start and again each time GameInput calls back while this component is registered.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoOnControlsChangedEvent : MonoBehaviour, IControlsChangedHandle
{
    public UnityEvent OnKeyboardActive;
    public UnityEvent OnGamepadActive;

    private void OnEnable()
    {
        // Registration is paired with Deregister in OnDisable, so callbacks arrive only while
        // enabled.
        GameInput.Register(this);
    }

    private void OnDisable()
    {
        GameInput.Deregister(this);
    }

    private void Start()
    {
        OnControlsChanged();
    }

    public void OnControlsChanged()
    {
        // Any scheme other than KeyboardMouse counts as gamepad.
        if (GameInput.CurrentControlScheme == GameInput.ControlScheme.KeyboardMouse.ToString())
        {
            OnKeyboardActive?.Invoke();
            return;
        }
        OnGamepadActive.Invoke();
    }
}
