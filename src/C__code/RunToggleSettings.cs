/*
 * Asset holding the run-toggle flag that RunToggleLoader reads, creatable from the Settings/Run
 * Toggle Settings asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RunToggleSettings", menuName = "Settings/Run Toggle Settings")]
public class RunToggleSettings : ScriptableObject
{
    public bool ToggleRun = false;
}
