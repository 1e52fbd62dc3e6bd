/*
 * Moves a UI object with the pointer, publishing it in a shared static while dragging and snapping
 * it back afterwards unless its parent changed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemDragHandeler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static GameObject itemBeingDragged;

    Vector3 startPosition;
    Transform startParent;

    public void OnBeginDrag(PointerEventData eventData)
    {
        itemBeingDragged = gameObject;
        startPosition = transform.position;
        startParent = transform.parent;

        // Letting raycasts pass through lets objects beneath the dragged item receive pointer
        // events during the drag.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        itemBeingDragged = null;

        GetComponent<CanvasGroup>().blocksRaycasts = true;

        // An unchanged parent means nothing reparented the item during the drop, so it returns to
        // where it started.
        if (transform.parent == startParent)
        {
            transform.position = startPosition;
        }

    }
}
