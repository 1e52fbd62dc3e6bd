/*
 * On enable, reads an int flag stored under key in GlobalSave and invokes OnTrue when it is 1 and
 * OnFalse otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoBoolPrefGate : MonoBehaviour
{
    [SerializeField]
    UnityEvent OnTrue;
    [SerializeField]
    UnityEvent OnFalse;
    [SerializeField]
    string key;
    [SerializeField]
	private bool DebugBrightness;

    private void OnEnable()
    {
	    // When the stored version differs from Application.version, or DebugBrightness is set, the
	    // flag is first forced back to 1.
	    if (GlobalSave.Current.GetString("CurrentVersion", "7777") != Application.version.ToString()) {
            GlobalSave.Current.SetString("CurrentVersion", Application.version.ToString());
		    GlobalSave.Current.SetInt(key, 1);
	    }
	
	    if (DebugBrightness)
		    GlobalSave.Current.SetInt(key, 1);

	    // A missing key reads as 1, so it also takes the OnTrue path.
	    if (GlobalSave.Current.GetInt(key, 1) == 1)
            OnTrue?.Invoke();
        else OnFalse?.Invoke();
    }
}
