/*
 * Shows which binding triggered an input action: in the started phase it writes the device layout
 * and the binding display text for the current control scheme to a label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class InputToTextDisplay : MonoBehaviour
{
    public TMP_Text DispayText;

    public PlayerInput ActiveInput;

    public void OnInput(InputAction.CallbackContext ctx)
    {
        // Ignores the performed and canceled callbacks, so one press writes the label once.
        if (!ctx.started)
            return;


        string action = InputActionRebindingExtensions.GetBindingDisplayString(ctx.action, InputActionRebindingExtensions.GetBindingIndex(ctx.action, GameInput.CurrentControlScheme), out string controlDisp, out string deviceLayoutName);

        DispayText.text = "Button Pressed: " + deviceLayoutName + " - " + action;
    }
}
