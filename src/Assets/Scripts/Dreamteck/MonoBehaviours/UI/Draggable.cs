/*
 * Inventory item that forwards pointer clicks and hovers to the inventory panel script. Each
 * handler finds the object tagged "InventoryPanelDrag", reads the slot index from the nearest
 * InventoryItemDrop parent, and moves the selector there. RefreshPosition snaps the item back
 * under parentToReturnTo.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class Draggable : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public string ItemID { get; set; }
    public string ItemName { get; set; }
    public string ItemDescription { get; set; }
    public ItemType ItemType { get; set; }
    /// <summary>
    /// Read by InventoryItemDrop, which shows no count for -1 or 1.
    /// </summary>
    public int ItemCount { get; set; }
    public bool InInvetoryUsable { get; set; }


    public int Index;

    public Transform parentToReturnTo = null;

    public Transform placeHolderParent = null;

    private GameObject placeHolder = null;

    private Vector3 startPosition;

    private Transform startParent;

    [SerializeField]
    private MixedAudioPlayer itemSelectSFX;

    [SerializeField]
    private MixedAudioPlayer itemDropSFX;

    public void OnPointerClick(PointerEventData eventData)
    {        
        // Both lookups run on every click; neither result is cached.
        InventorySystemScript InventorySystem = GameObject.FindWithTag("InventoryPanelDrag").GetComponent<InventorySystemScript>();
        int index = this.GetComponentInParent<InventoryItemDrop>().index;

        // A click both moves the selector and selects the item, while hovering only moves the
        // hover selector.
        InventorySystem.MoveSelector(index);        
        InventorySystem.SetSelectedItem(index);

    }    

    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public void OnEndDrag(PointerEventData eventData)
    {

    }

    public void RefreshPosition()
    {
        // Does nothing when no return parent is set; SetParent keeps the world position copied
        // just before it.
        if (parentToReturnTo)
        {
            transform.position = parentToReturnTo.position;
            transform.SetParent(parentToReturnTo);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {                
        InventorySystemScript InventorySystem = GameObject.FindWithTag("InventoryPanelDrag").GetComponent<InventorySystemScript>();
        int index = this.GetComponentInParent<InventoryItemDrop>().index;

        InventorySystem.MoveSelector_Hover(index);        
    }

    public void OnPointerExit(PointerEventData eventData)
    {                       
        InventorySystemScript InventorySystem = GameObject.FindWithTag("InventoryPanelDrag").GetComponent<InventorySystemScript>();
        int index = this.GetComponentInParent<InventoryItemDrop>().index;

        // Leaving hover clears the hover selector without needing an index.
        InventorySystem.MoveSelector_ExitHover();
    }
}
