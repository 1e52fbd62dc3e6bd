/*
 * When the attached TMP input field is selected, this opens Steam's gamepad text input overlay
 * seeded with the field's current text. A submitted dismissal copies the entered text back into
 * the field. The Steam callback is created on each selection and disposed after a successful read.
 * If no input field can be found in Awake, the component removes itself.
 */
using UnityEngine;
using Steamworks;
using TMPro;

public class SteamInputField : MonoBehaviour
{
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private string descriptionText;
    [SerializeField] private uint maxCharacters;
    [SerializeField] private EGamepadTextInputMode inputMode;
    [SerializeField] private EGamepadTextInputLineMode inputLineMode;

    private Callback<GamepadTextInputDismissed_t> gamepadTextInputDismissedCallback;

    private void Awake()
    {
        if (inputField == null && !TryGetComponent(out inputField))
        {
            Debug.Log("[SteamInputField] Could not find TMP_InputField");
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
        }
    }

    private void OnEnable()
    {
        inputField.onSelect.AddListener(OnSelect);
    }

    private void OnDisable()
    {
        inputField.onSelect.RemoveListener(OnSelect);
    }

    private void OnSelect(string text)
    {
        // The callback is registered even when Steam is not initialized, and each selection
        // replaces the stored instance.
        gamepadTextInputDismissedCallback =
            Callback<GamepadTextInputDismissed_t>.Create(OnGamepadTextInputDismissed);

        if (SteamManager.Initialized)
        {
            Debug.Log("[SteamInputField] ShowGamepadTextInput");
            SteamUtils.ShowGamepadTextInput(inputMode, inputLineMode, descriptionText, maxCharacters, inputField.text);
        }
    }

    private void OnGamepadTextInputDismissed(GamepadTextInputDismissed_t callback)
    {
        // A cancelled dismissal returns here without disposing, so the callback stays registered
        // until a later submit.
        if (!callback.m_bSubmitted)
            return;

        // Steam needs the text length first, and that length sizes the read on the next call.
        uint length = SteamUtils.GetEnteredGamepadTextLength();

        if (!SteamUtils.GetEnteredGamepadTextInput(out string submittedText, length))
            return;

        inputField.text = submittedText;

        // Dispose the callback once it has been received
        // so it doesn't keep being invoked
        //
        // NOTE: This is required as Steam triggers the events for ALL registered callbacks
        gamepadTextInputDismissedCallback.Dispose();
    }
}
