/*
 * Inventory slot that shows its Draggable item's count in a child Text and refreshes it on enable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItemDrop : MonoBehaviour, IDropHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
    private void OnEnable()
    {
        // The Text is cached here, so UpdateItemCount does nothing before the slot is first
        // enabled.
        txt = GetComponentInChildren<Text>();
        UpdateItemCount();
    }


    public int index;

    public bool isDropped = false;

    public Draggable itemObj=null;

    private Text txt = null;

    public void OnPointerEnter(PointerEventData eventData)
    {            
    }

    public void OnPointerExit(PointerEventData eventData)
    {        
    }
    
    public void OnDrop(PointerEventData eventData)
    {               
    }

    public void UpdateItemCount()
    {
        // No item, or a count of -1 or 1, gives an empty label; a count of 3 shows "3".
        if (txt != null)
            txt.text = (itemObj == null || itemObj.ItemCount == -1 || itemObj.ItemCount == 1) ? "" : itemObj.ItemCount.ToString();
    }
}
