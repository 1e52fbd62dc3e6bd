/*
 * Singleton panel that holds serialized selection references and a public menu-selected event, and
 * defines no methods.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PausePanel : SingletonMB<PausePanel>
{
    [SerializeField] SelectionManager selectionManager;
    [SerializeField] Selectable resumeButton;
    public UnityEvent OnMenuSelected;


}
