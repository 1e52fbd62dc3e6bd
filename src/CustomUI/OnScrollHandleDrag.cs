/*
 * Relays the EventSystem's begin-drag, drag and end-drag callbacks on this object to three
 * inspector-assigned UnityEvents, discarding the pointer data; an unassigned event is skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class OnScrollHandleDrag : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [SerializeField] UnityEvent OnBeginDragEvent;
    [SerializeField] UnityEvent OnDragEvent;
    [SerializeField] UnityEvent OnEndDragEvent;

    public void OnBeginDrag(PointerEventData data)
    {
        OnBeginDragEvent?.Invoke();
    }

    public void OnDrag(PointerEventData data)
    {
        OnDragEvent?.Invoke();
    }

    public void OnEndDrag(PointerEventData data)
    {
        OnEndDragEvent?.Invoke();
    }
}
