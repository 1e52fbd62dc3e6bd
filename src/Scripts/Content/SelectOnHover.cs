/*
 * Raises an inspector-assigned UnityEvent whenever the event system selects this object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SelectOnHover : MonoBehaviour, ISelectHandler
{
    public UnityEvent OnSelectButton;
    
    public void OnSelect(BaseEventData eventData)
    {
        OnSelectButton?.Invoke();
    }
}
