/*
 * Fires one UnityEvent per control scheme. This happens once at Start, then again whenever
 * GameInput notifies a scheme change while the object is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class ControlsChangeEventListener : MonoBehaviour, IControlsChangedHandle
{
    public UnityEvent OnKeyboardMouseEvent;
    public UnityEvent OnGamepadGenericEvent;
    public UnityEvent OnGamepadDualshockEvent;
    public UnityEvent OnGamepadDualsenseEvent;
    public UnityEvent OnSwitchEvent;
    public UnityEvent OnAtariEvent;

    private void OnEnable()
    {
        // Registration lasts only while enabled. GameInput calls OnControlsChanged through the
        // IControlsChangedHandle interface.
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
        // The scheme name is parsed case-insensitively. A parsed value not listed below invokes
        // nothing.
        if (System.Enum.TryParse(GameInput.CurrentControlScheme, true, out GameInput.ControlScheme controlScheme))
        {
            Log.Error("OnControlsChanged triggered on (" + name + ") object");
            switch (controlScheme)
            {
                case GameInput.ControlScheme.KeyboardMouse:
                    OnKeyboardMouseEvent?.Invoke();
                    break;
                case GameInput.ControlScheme.Gamepad:
                    OnGamepadGenericEvent?.Invoke();
                    break;
                case GameInput.ControlScheme.Gamepad_Dualshock:
                    OnGamepadDualshockEvent?.Invoke();
                    break;
                case GameInput.ControlScheme.Gamepad_Dualsense:
                    OnGamepadDualsenseEvent?.Invoke();
                    break;
                case GameInput.ControlScheme.Switch:
                    OnSwitchEvent?.Invoke();
                    break;
                case GameInput.ControlScheme.Atari:
                    OnAtariEvent?.Invoke();
                    break;
            }
        }
        else
            Log.Error($"OnControlsChanged: Parsing failed. {GameInput.CurrentControlScheme} cannot be turned into {typeof(GameInput.ControlScheme)}");
    }
}
