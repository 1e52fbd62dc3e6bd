/*
 * Sets a SpriteRenderer's or UI Image's sprite to the icon for an input. It refreshes on enable
 * and whenever GameInput reports a control scheme change. The icon is taken from
 * DynamicInputIconDatabaseScript, keyed by the current scheme and a binding name. That name is
 * either a fixed custom string or the display string of the chosen action's binding. A
 * SpriteRenderer is used when both components are present.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ConvertSpriteImageScript : MonoBehaviour, IControlsChangedHandle
{
    [SerializeField] InputActionAsset AssetReference;
    [SerializeField] GameInput.KeyMap TargetGameInput;
    [Tooltip("Completely overrides the sprite")]
    [SerializeField] bool useCustomInput;
    [SerializeField] string CustomInput;
    [Tooltip("Action needs to get the specific binding refer to InputsPlayer.inputactions")]
    [SerializeField] bool customInputHasIndex;
    [SerializeField] int CustomInputActionIndex;

    private void OnEnable()
    {
        // Runs before registering, so the right icon shows at once on enable.
        Parse();
        GameInput.Register(this);
    }

    private void OnDisable()
    {
        GameInput.Deregister(this);
    }

    public void OnControlsChanged()
    {
        Parse();
    }

    /// <summary>
    /// Swaps the action to display and refreshes immediately.
    /// </summary>
    public void Parse(GameInput.KeyMap keyMap)
    {
        TargetGameInput = keyMap;
        Parse();
    }
    public void Parse()
    {
        if (useCustomInput)
        {
            // In custom mode, CustomInput is the icon key itself and no action is read. If the
            // database or the icon is missing, the sprite is set to null.
            if (TryGetComponent(out UnityEngine.SpriteRenderer spriteRenderer))
                spriteRenderer.sprite = SingletonSO<DynamicInputIconDatabaseScript>
                        .Instance
                        ?.GetIcon(GameInput.CurrentControlScheme, CustomInput)
                        ?.GetSprite();
            else if (TryGetComponent(out Image uiImage))
            {
                uiImage.sprite = SingletonSO<DynamicInputIconDatabaseScript>
                        .Instance
                        ?.GetIcon(GameInput.CurrentControlScheme, CustomInput)
                        ?.GetSprite();
            }
        }
        else
        {
            // Looked up by the KeyMap value's name, and returns null when no such action exists.
            // In that case the sprite is left unchanged.
            InputAction action = AssetReference.FindAction(TargetGameInput.ToString(), false);
            if (action != null)
            {
                if (TryGetComponent(out SpriteRenderer spriteRenderer))
                {
                    // With an index, that exact binding is shown. Otherwise the current scheme
                    // name is passed as the binding group, so only bindings in that group are
                    // shown.
                    string value = customInputHasIndex ?
                            InputActionRebindingExtensions.GetBindingDisplayString(action, CustomInputActionIndex, options: InputBinding.DisplayStringOptions.DontIncludeInteractions) :
                            InputActionRebindingExtensions.GetBindingDisplayString(action, options: InputBinding.DisplayStringOptions.DontIncludeInteractions, GameInput.CurrentControlScheme);
                    spriteRenderer.sprite = SingletonSO<DynamicInputIconDatabaseScript>
                        .Instance
                        ?.GetIcon(GameInput.CurrentControlScheme, value)
                        ?.GetSprite();
                }
                else if (TryGetComponent(out Image uiImage))
                {
                    string value = customInputHasIndex ?
                            InputActionRebindingExtensions.GetBindingDisplayString(action, CustomInputActionIndex, options: InputBinding.DisplayStringOptions.DontIncludeInteractions) :
                            InputActionRebindingExtensions.GetBindingDisplayString(action, options: InputBinding.DisplayStringOptions.DontIncludeInteractions, GameInput.CurrentControlScheme);
                    uiImage.sprite = SingletonSO<DynamicInputIconDatabaseScript>
                        .Instance
                        ?.GetIcon(GameInput.CurrentControlScheme, value)
                        ?.GetSprite();
                }
            }
        }
    }
}
