/*
 * Reads a stored integer setting as a bool, where 1 means true and a missing key also counts as
 * true, then raises OnTrue or OnFalse to match. OnEnable can run the gate and writes 1 when the
 * key is absent. ToggleGate flips the stored value and runs the gate again.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerPrefsBoolGate : MonoBehaviour
{
    public string PlayerPrefsIdentifier = "FNAF/Settings/Control/ShowMapForKeyboard";

    public bool ProcessOnEnable;
    public UnityEvent OnTrue;
    public UnityEvent OnFalse;

    public void ProcessGate()
    {
        bool value = GlobalSave.Current.GetInt(PlayerPrefsIdentifier, 1) == 1;

        if (value)
            OnTrue?.Invoke();
        else
            OnFalse?.Invoke();
    }

    private void OnEnable()
    {
        if (ProcessOnEnable)
            ProcessGate();

        if (!GlobalSave.Current.HasInt(PlayerPrefsIdentifier))
        {
            GlobalSave.Current.SetInt(PlayerPrefsIdentifier, true ? 1 : 0);
        }


    }

    public void ToggleGate()
    {
        bool value = GlobalSave.Current.GetInt(PlayerPrefsIdentifier, 1) == 1 ? false : true;
        GlobalSave.Current.SetInt(PlayerPrefsIdentifier,  value ? 1 : 0);

        ProcessGate();
    }
}
