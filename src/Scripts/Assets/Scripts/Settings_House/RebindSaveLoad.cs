// The game's keeper of a control scheme's rebound keys: the actions' binding overrides, saved in the settings under "rebinds".
using UnityEngine;
using UnityEngine.InputSystem;

public class RebindSaveLoad : MonoBehaviour
{
    const string RebindsKey = "rebinds";

    public InputActionAsset actions;

    public void SaveRebinds() => SettingsSave.Current.SetString(RebindsKey, actions.SaveBindingOverridesAsJson());

    public void LoadRebinds()
    {
        if (SettingsSave.Current.HasString(RebindsKey))
            actions.LoadBindingOverridesFromJson(SettingsSave.Current.GetString(RebindsKey, null));
    }
}
