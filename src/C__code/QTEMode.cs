/*
 * Settings toggle for the QTE single-press mode, showing the current mode as "Simplified" or
 * "Default". It edits the flag held by QTEModeLoader's shared instance. Save persists the flag,
 * Revert reloads the saved value, and HasAnyChanged tracks unsaved edits.
 */
using TMPro;
using UnityEngine;

public class QTEMode : MonoBehaviour
{
    public bool HasAnyChanged { get; protected set; }

    public TextMeshProUGUI toggleText;

    public void Start()
    {
        UpdateText();
    }

    public void QTEModeChange()
    {
        bool isSinglePressMode = QTEModeLoader.Instance.IsSinglePressMode();
        QTEModeLoader.Instance.SetSinglePressMode(!isSinglePressMode);

        UpdateText();
        HasAnyChanged = true;
    }

    public void SetToDefault()
    {
        QTEModeLoader.Instance.SetSinglePressMode(false);

        UpdateText();
        HasAnyChanged = false;
    }

    public void Save()
    {
        QTEModeLoader.Instance.SaveQTEMode();
        HasAnyChanged = false;
    }

    public void Revert()
    {
        QTEModeLoader.Instance.LoadQTEMode();

        UpdateText();
        HasAnyChanged = false;
    }

    private void UpdateText()
    {
        bool isSinglePressMode = QTEModeLoader.Instance.IsSinglePressMode();
        
        toggleText.text = isSinglePressMode ? "Simplified" : "Default";
    }
}
