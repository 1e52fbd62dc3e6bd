/*
 * Shows the controller-map image that matches the active control scheme and hides the others.
 * While enabled it is registered with GameInput so that OnControlsChanged refreshes the maps on a
 * scheme switch; Start and OnEnable also refresh them.
 */
using UnityEngine;

public class ControlHandler : MonoBehaviour, IControlsChangedHandle
{
    [SerializeField]
    private GameObject KeyboardMap;
    [SerializeField]
    private GameObject XboxMap;
    [SerializeField]
    private GameObject PS4Map;
    [SerializeField]
    private GameObject PS5Map;
    [SerializeField]
    private GameObject SwitchMap;
    [SerializeField]
    private GameObject KeybindingPrompt;

    public void OnControlsChanged()
    {
        UpdateMap();
    }

    void Start()
    {
        UpdateMap();    
    }

    /// <summary>
    /// Registration is paired with deregistration in OnDisable so callbacks stop while the object
    /// is inactive.
    /// </summary>
    private void OnEnable() 
    {
        GameInput.Register(this);
        UpdateMap();
    }

    private void OnDisable() 
    {
        GameInput.Deregister(this);
    }

    #region CHANGED CONTROLS
    /// <summary>
    /// Closes any open keybinding prompt, then activates each map only when the scheme string
    /// equals that enum name, ignoring case; a scheme matching none leaves every map hidden.
    /// </summary>
    private void UpdateMap()
    {
        if(KeybindingPrompt != null && KeybindingPrompt.activeSelf)
        {
            KeybindingPrompt.SetActive(false);
        }
        
        string _ControlScheme = GameInput.CurrentControlScheme;
        if(KeyboardMap != null)
        {
            KeyboardMap.SetActive(_ControlScheme.Equals(GameInput.ControlScheme.KeyboardMouse.ToString(), System.StringComparison.CurrentCultureIgnoreCase));
        }
        if(XboxMap != null)
        {
            XboxMap.SetActive(
                _ControlScheme.Equals(GameInput.ControlScheme.Gamepad.ToString(), System.StringComparison.CurrentCultureIgnoreCase)
            );
        }
        if(PS5Map != null)
        {
            PS5Map.SetActive(_ControlScheme.Equals(GameInput.ControlScheme.Gamepad_Dualsense.ToString(), System.StringComparison.CurrentCultureIgnoreCase));
        }
        if(PS4Map != null)
        {
            PS4Map.SetActive(_ControlScheme.Equals(GameInput.ControlScheme.Gamepad_Dualshock.ToString(), System.StringComparison.CurrentCultureIgnoreCase));
        }
        if(SwitchMap != null)
        {
            SwitchMap.SetActive(_ControlScheme.Equals(GameInput.ControlScheme.Switch.ToString(), System.StringComparison.CurrentCultureIgnoreCase));
        }
    }
    #endregion
}
