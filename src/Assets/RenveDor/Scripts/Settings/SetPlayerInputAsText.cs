/*
 * Shows the binding of an input action as text, looking the action up by this GameObject's name
 * and keeping only the first binding when several are listed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class SetPlayerInputAsText : MonoBehaviour
{
    [SerializeField]
    private TMP_Text textGraphic;
    [SerializeField]
    private InputActionAsset playerInputs;

    private void OnEnable()
    {
        InputAction action = playerInputs.FindAction(name);
        if (action != null)
        {
            textGraphic.text = action.GetBindingDisplayString();
            if (textGraphic.text.Contains(" | "))
            {
                // Keeps the part before the first bar and removes every space from it.
                textGraphic.text = textGraphic.text.Split('|')[0].Replace(" ", "");
            }
        }
    }
}
