using UnityEngine;
using UnityEngine.EventSystems;

// Handles a single slot of the inventory, keeping track of whether or not it has anything in it, and what is in it
public class ItemSlot : MonoBehaviour, IDropHandler
{
    public GameObject item
    {
        get
        {
            if (transform.childCount > 0)
            {
                return transform.GetChild(0).gameObject;
            }
            return null;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        // A slot holds at most one item, its first child, so drops onto an occupied slot are
        // ignored.
        if (!item)
        {
            // Reparenting is what places the dragged item into this slot.
            ItemDragHandeler.itemBeingDragged.transform.SetParent(transform);
        }
    }
}
