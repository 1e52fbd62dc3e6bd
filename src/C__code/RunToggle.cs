/*
 * Settings toggle that switches running between "Toggle" and "Hold" and shows the choice as text.
 * It edits the flag held by RunToggleLoader's instance, which must exist before Start. Save
 * persists the flag, Revert reloads the stored value, and HasAnyChanged marks unsaved edits.
 */
using TMPro;
using UnityEngine;

public class RunToggle : MonoBehaviour
{
    public TextMeshProUGUI toggleText; // Reference to the TextMesh Pro text element
    public bool HasAnyChanged { get; set; } = false;


    public void Start()
    {
        UpdateToggleText();
    }

    public void ToggleRunOption()
    {
        bool currentToggle = RunToggleLoader.Instance.GetToggleRun();
        RunToggleLoader.Instance.SetToggleRun(!currentToggle);

        UpdateToggleText();
        HasAnyChanged = true;
    }

    public void SetToDefault()
    {
        RunToggleLoader.Instance.SetToggleRun(false);
        UpdateToggleText();

        HasAnyChanged = false;
    }

    public void Revert()
    {
        RunToggleLoader.Instance.LoadToggleRun();

        UpdateToggleText();

        HasAnyChanged = false;
    }

    public void Save()
    {
        RunToggleLoader.Instance.SaveToggleRun();

        HasAnyChanged = false;
    }

    private void UpdateToggleText()
    {
        bool currentToggle = RunToggleLoader.Instance.GetToggleRun();
        toggleText.text = currentToggle ? "Toggle" : "Hold";
    }
}
