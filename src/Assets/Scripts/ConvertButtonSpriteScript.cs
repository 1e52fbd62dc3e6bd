/*
 * Shows the icon for one game action on this sprite, and refreshes it whenever the control scheme
 * changes. Parse looks up the action by the key map's name and asks the icon database singleton
 * for the sprite matching the current scheme's binding text. For the three gamepad schemes it
 * doubles the scale. Every resize starts from the scale captured on enable, which is restored on
 * disable.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ConvertButtonSpriteScript : MonoBehaviour, IControlsChangedHandle
{
    [SerializeField] InputActionAsset AssetReference;
    [SerializeField] GameInput.KeyMap TargetGameInput;

    Vector3 baseScale;
    const float SCALE_MULTIPLIER = 2f;
    /// <summary>
    /// The base scale is captured before Parse so that resizing stays relative to the inspector
    /// scale; registering keeps change notifications arriving while enabled.
    /// </summary>
    private void OnEnable()
    {
        baseScale = transform.localScale;
        Parse();
        GameInput.Register(this);
    }

    private void OnDisable()
    {
        GameInput.Deregister(this);

        // Revert back to base scale when disabled
        transform.localScale = baseScale;
    }

    public void OnControlsChanged() => Parse();
    public void Parse(GameInput.KeyMap keyMap)
    {
        TargetGameInput = keyMap;
        Parse();
    }

    public void Parse()
    {
        // Action names must equal the KeyMap names; a missing action leaves sprite and scale as
        // they were.
        InputAction action = AssetReference.FindAction(TargetGameInput.ToString());
        if (action == null)
            return;

        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer == null)
            return;

        renderer.sprite = SingletonSO<DynamicInputIconDatabaseScript>.Instance?.
            GetIcon(GameInput.CurrentControlScheme, action.GetBindingDisplayString(InputBinding.DisplayStringOptions.DontIncludeInteractions, GameInput.CurrentControlScheme))?.GetSprite();


        if (GameInput.CurrentControlScheme == GameInput.ControlScheme.Gamepad.ToString() ||
            GameInput.CurrentControlScheme == GameInput.ControlScheme.Gamepad_Dualsense.ToString() ||
            GameInput.CurrentControlScheme == GameInput.ControlScheme.Gamepad_Dualshock.ToString())
        {
            // Make icon bigger if it's a Gamepad icon instead of keyboard
            transform.localScale = baseScale * SCALE_MULTIPLIER;
        }
        else
        {
            transform.localScale = baseScale;
        }
    }
}
