/*
 * Shows a localized continue prompt that depends on the active control scheme: the key wording for
 * KeyboardMouse and the button wording for any other scheme. The check runs once at Start and
 * again on each input system action change, until OnDestroy removes the subscription.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using RenveDor.Localization;

public class ControllerDetectionSplash : MonoBehaviour
{
    public TextMeshProUGUI textMeshPro;

    void Start()
    {
        // Subscribe to input system events
        InputSystem.onActionChange += OnActionChange;

        // Initialize the display
        CheckControlScheme();
    }

    void OnDestroy()
    {
        // The input system event is static, so without this it would keep a reference to this
        // component after destruction.
        InputSystem.onActionChange -= OnActionChange;
    }

    // Triggered when an input action changes
    private void OnActionChange(object obj, InputActionChange inputActionChange)
    {
        CheckControlScheme();
    }

    private void CheckControlScheme()
    {
        var currentScheme = GetCurrentControlScheme();

        // Gamepad, unknown and empty scheme names all end up with the same button prompt.
        if (currentScheme == "KeyboardMouse")
            textMeshPro.text = LocalizationManager.Get("Press Any Key to Continue");
        else if (currentScheme == "Gamepad")
            textMeshPro.text = LocalizationManager.Get("Press any Button to Continue");
        else
            textMeshPro.text = LocalizationManager.Get("Press any Button to Continue");
    }

    // Current control scheme
    private string GetCurrentControlScheme()
    {
        return GameInput.CurrentControlScheme;
    }
}
