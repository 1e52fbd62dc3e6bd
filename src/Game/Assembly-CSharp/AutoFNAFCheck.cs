/*
 * Keeps Identifier equal to the GameObject's name, set on enable and on editor validation.
 * FNAFCheckPrefKey builds a key from it with the "FNAF/Prefs/" prefix.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoFNAFCheck : MonoBehaviour
{
    string Identifier;

    [SerializeField]
    private UnityEvent OnPreferenceFirstTime;
    
    private string FNAFCheckPrefKey => "FNAF/Prefs/" + Identifier;

    private void OnEnable()
    {
        Identifier = name;
    }

    private void OnValidate()
    {
        Identifier = name;
    }
}
