/*
 * Reports this object as selected or deselected to the UISpeechCommander singleton. Selection
 * happens on enable only when _SelectOnEnable is set, and deselection happens on disable when
 * either flag is set.
 */
using UnityEngine;

[RequireComponent(typeof(SpeakableUserInterfaceItem))]
public class SelectUISimulator : MonoBehaviour
{
    [SerializeField] bool _SelectOnEnable;
    [SerializeField] bool _DeselectOnDisable;

    private void OnEnable()
    {
        if (!_SelectOnEnable) return;
        SimulateSelect();
    }
    
    private void OnDisable()
    {
        if (_SelectOnEnable || _DeselectOnDisable) SimulateDeselect();
    }

    public void SimulateSelect()
    {
        UISpeechCommander.Instance?.OnSimulatedSelect(gameObject);
    }

    public void SimulateDeselect()
    {
        UISpeechCommander.Instance?.OnSimulatedDeselect(gameObject);
    }
}
