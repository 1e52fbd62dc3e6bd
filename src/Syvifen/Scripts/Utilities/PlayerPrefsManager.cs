/*
 * Calls ClearStrings, ClearInts and ClearFloats on GlobalSave.Current, and a UnityEvent can
 * trigger it.
 */
using UnityEngine;


public class PlayerPrefsManager : MonoBehaviour
{
    public void ClearPlayerPrefs()
    {
        GlobalSave.Current.ClearStrings();
        GlobalSave.Current.ClearInts();
        GlobalSave.Current.ClearFloats();
    }
}
