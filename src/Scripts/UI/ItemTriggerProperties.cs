using UnityEngine;

// Used to define the properties of whatever item must be collected
public class ItemTriggerProperties : MonoBehaviour
{
    /// <summary>
    /// Plain data with no behaviour. Public fields are serialized for the Inspector.
    /// </summary>
    public string InventoryID;
    public Sprite InvImage;
    public string ItemName;
    public string ItemDescription;
    public string ItemType;
    public int ItemCount;
}
