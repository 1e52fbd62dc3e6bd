/*
 * Sets a UI Image's sprite to the icon for an input in the current control scheme. A refresh runs
 * three steps in order: UpdateFoundOverrides resolves the input action from a per-scheme override
 * or TargetGameInput, UpdateCachedControlData works out the icon lookup key, and Parse asks the
 * icon database for that key. The order matters because the key's fallback uses the action cached
 * by the first step. Refreshes happen on enable, on control-scheme changes while registered, and
 * through Parse(KeyMap); Awake runs only the first two steps when autoSetup is on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Image))]
public class ConvertUISpriteImageScript : MonoBehaviour, IControlsChangedHandle
{
    /// <summary>
    /// Setting this does not refresh the image; call Parse(KeyMap), or wait for the next enable or
    /// control-scheme change.
    /// </summary>
    [HideInInspector]
    public GameInput.KeyMap externalGameInput
    {
        get { return TargetGameInput; }
        set { TargetGameInput = value; }
    }

    [SerializeField]
    private bool autoSetup = true;
    [SerializeField]
    private InputActionAsset AssetReference;
    [SerializeField]
    private bool useCustomInput;
    [SerializeField]
    private GameInput.KeyMap TargetGameInput;
    [SerializeField]
    private string CustomInput;
    [SerializeField]
    private AutoQuickTimeEventSpawner.SingleExlicitInfo[] TargetGameInputOverrides;

    private Image imgComponent;

    private string currentControlScheme;
    /// <summary>
    /// The key passed to the icon database, taken from a fixed name or a binding display string.
    /// </summary>
    private string bindingDisplayStringId;
    /// <summary>
    /// True whenever an action was resolved, whether from an override or from TargetGameInput.
    /// </summary>
    private bool isOverridesFound;
    public InputAction cachedInputAction;

    private DynamicInputIconDatabaseScript iconDatabase => SingletonSO<DynamicInputIconDatabaseScript>.Instance;


    private void Awake()
    {
        imgComponent = GetComponent<Image>();

        if (autoSetup)
        {
            SetUp();
        }
    }

    private void OnEnable()
    {
        GameInput.Register(this);

        UpdateFoundOverrides();
        UpdateCachedControlData();
        Parse();
    }

    private void OnDisable()
    {
        GameInput.Deregister(this);
    }

    public void OnControlsChanged()
    {
        UpdateFoundOverrides();
        UpdateCachedControlData();
        Parse();
    }

    public void SetUp()
    {
        UpdateFoundOverrides();
        UpdateCachedControlData();
    }

    public void Parse(GameInput.KeyMap keyMap)
    {
        TargetGameInput = keyMap;
        UpdateFoundOverrides();
        UpdateCachedControlData();
        Parse();
    }

    /// <summary>
    /// Like externalGameInput, this takes effect only on the next refresh.
    /// </summary>
    public void SetTargetInputOverrides(AutoQuickTimeEventSpawner.SingleExlicitInfo[] overrides)
    {
        TargetGameInputOverrides = overrides;
    }

    public void Parse()
    {
        if (imgComponent == null)
        {
            imgComponent = GetComponent<Image>();
        }

        if (useCustomInput)
        {
            // A custom input skips the action lookup entirely; a missing icon sets the sprite to
            // null.
            imgComponent.sprite = iconDatabase.GetIcon(currentControlScheme, CustomInput)?.GetSprite();
            return;
        }

        // When no action was resolved, the existing sprite is left unchanged.
        if (isOverridesFound)
        {
            imgComponent.sprite = iconDatabase.GetIcon(currentControlScheme, bindingDisplayStringId)?.GetSprite();
        }
    }

    private void UpdateFoundOverrides()
    {
        // find the input action
        currentControlScheme = GameInput.CurrentControlScheme;
        string targetInputString;
        // Uses the first override whose scheme matches; the button's enum name becomes the action
        // name.
        if (TargetGameInputOverrides != null && TargetGameInputOverrides.Length >= 1)
        {
            var overrideInfo = TargetGameInputOverrides
                .Where(binfo => binfo.AssociatedScheme.Equals(currentControlScheme))
                .FirstOrDefault();

            targetInputString = overrideInfo.Button.ToString();
        }
        else
        {
            targetInputString = TargetGameInput.ToString();
        }

        // The enum name must match an action name in the asset, or no action is found and Parse
        // keeps the old sprite.
        cachedInputAction = AssetReference.FindAction(targetInputString, false);

        isOverridesFound = cachedInputAction != null;
    }

    private void UpdateCachedControlData()
    {
        currentControlScheme = GameInput.CurrentControlScheme;
        // The scheme is compared as a string against the KeyboardMouse enum name.
        bool isKeyboardMouse = GameInput.CurrentControlScheme == GameInput.ControlScheme.KeyboardMouse.ToString();
        // These special cases test TargetGameInput, not the override button, and UINavigation uses
        // the fixed Navigate key for every scheme.
        if (TargetGameInput == GameInput.KeyMap.UINavigation)
        {
            bindingDisplayStringId = "Navigate";
        }
        else if (isKeyboardMouse && TargetGameInput == GameInput.KeyMap.Select)
        {
            bindingDisplayStringId = "Enter";
        }
        else if (isKeyboardMouse && TargetGameInput == GameInput.KeyMap.MinigameLNorth)
        {
            // Binding indices 1 to 4 of the Move action are read for north, south, west and east,
            // so this depends on that part order in the asset.
            bindingDisplayStringId = AssetReference.FindAction("Move", false)
                .GetBindingDisplayString(1, InputBinding.DisplayStringOptions.DontUseShortDisplayNames);
        }
        else if (isKeyboardMouse && TargetGameInput == GameInput.KeyMap.MinigameLSouth)
        {
            bindingDisplayStringId = AssetReference.FindAction("Move", false)
                .GetBindingDisplayString(2, InputBinding.DisplayStringOptions.DontUseShortDisplayNames);
        }
        else if (isKeyboardMouse && TargetGameInput == GameInput.KeyMap.MinigameLWest)
        {
            bindingDisplayStringId = AssetReference.FindAction("Move", false)
                .GetBindingDisplayString(3, InputBinding.DisplayStringOptions.DontUseShortDisplayNames);
        }
        else if (isKeyboardMouse && TargetGameInput == GameInput.KeyMap.MinigameLEast)
        {
            bindingDisplayStringId = AssetReference.FindAction("Move", false)
                .GetBindingDisplayString(4, InputBinding.DisplayStringOptions.DontUseShortDisplayNames);
        }
        else
        {
            // Every other case uses the resolved action's display string for the current scheme,
            // which is null if no action was found.
            bindingDisplayStringId = cachedInputAction?
                .GetBindingDisplayString(InputBinding.DisplayStringOptions.DontUseShortDisplayNames, currentControlScheme);
        }
    }
}
