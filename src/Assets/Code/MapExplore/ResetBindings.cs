using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// Clears user binding overrides in _inputActions and notifies the settings confirmation.
/// </summary>
public class ResetBindings : MonoBehaviour
{
    /// <summary>
    /// Reference to action asset that we want to control
    /// </summary>
    [SerializeField] private InputActionAsset _inputActions;

    /// <summary>
    /// Keyboard or Gamepad 
    /// </summary>
    [SerializeField] private string _targetControlScheme;

    /// <summary>
    /// Reset all Key bindings
    /// </summary>
    public void ResetAllBindings()
    {
        // Removes overrides for every control scheme in every map.
        foreach (InputActionMap actionMap in _inputActions.actionMaps)
        {
            actionMap.RemoveAllBindingOverrides();
        }

        // Notified once, after all maps are cleared.
        SettingsConfirmEvent.RegisterBindingChange();
    }

    public void ResetControlSchemeBinding()
    {
        foreach (InputActionMap actionMap in _inputActions.actionMaps)
        {
            foreach (InputAction action in actionMap.actions)
            {
                // Only overrides whose binding group matches _targetControlScheme are removed.
                // Overrides for other schemes stay.
                action.RemoveBindingOverride(InputBinding.MaskByGroup(_targetControlScheme));
            }
        }

        // Notified once per call, after every action is processed.
        SettingsConfirmEvent.RegisterBindingChange();
    }
}
