/*
 * Rebuilds the inventory display from the save's owned items by resolving each item to icon data
 * and passing it to the InventorySystemScript on the same object, which then sorts and loads its
 * UI. Each item is looked up by its key first, then by the last path segment of its sprite string.
 * Items that stay unresolved, or are marked IgnoreFromInventory, are skipped. With no owned items
 * it blanks the serialized slots instead, and in both cases InventorySystem.InventoryUpdating is
 * cleared at the end.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProtottypeItemUI : MonoBehaviour
{
    private InventorySystemScript _SystemScript;

    [SerializeField]
    private ItemSlot[] itemSlots;

    void Awake()
    {
        _SystemScript = GetComponent<InventorySystemScript>();
    }

    [Serializable]
    public class ItemSlot
    {
        public Image image;

        public TMP_Text label_counter;
    }


    public void ClearUI()
    {
        foreach (ItemSlot slot in itemSlots)
        {
            slot.image.sprite = null;
            slot.image.enabled = false;
            slot.image.gameObject.SetActive(false);
            slot.label_counter.text = string.Empty;
        }
    }

    public void UpdateUI()
    {
        // Fetches the component again when _SystemScript is unset, for example if UpdateUI runs
        // before Awake.
        if(!_SystemScript)
        {
            _SystemScript = GetComponent<InventorySystemScript>();
        }

        var ownedItems = GameSave.Current.GetOwnedItems();
        if (ownedItems != null && ownedItems.Count > 0)
        {
            var index = 0;

            string menu = "";
            string desc = "";
            string nam = "";

            foreach (var item in ownedItems)
            {
                SingletonSO<ItemIconDatabase>.Instance.TryGetSpriteData(item.Key, out var data);

                //Attempt to look up the item using the icon name & location
                if(data == null && item.Value.sprite != null)
                {
                    // Example: a sprite string "a/b/c" splits into three parts, and "c" is tried
                    // as the database key.
                    var sp = item.Value.sprite.Split("/");
                    string name = sp[sp.Length - 1];

                    if(SingletonSO<ItemIconDatabase>.Instance.TryGetSpriteData(name, out var dataFromSprite))
                    {
                        data = dataFromSprite;
                    }
                }

                if (data != null && !data.IgnoreFromInventory)
                {
                    menu = data.Menu;
                    desc = data.Description;
                    nam = item.Key;
                    // Any item whose menu text contains "Battery" is passed under the single name
                    // "Battery".
                    if (menu.Contains("Battery"))
                    {
                        nam = "Battery";
                    }
                    if (data != null && data.Icon != null)
                    {
                        // Usability is looked up by the full sprite string rather than the key,
                        // and counts as false when no entry is found.
                        var isUsable = SingletonSO<ItemIconDatabase>.Instance.TryGetUsability(item.Value.sprite, out bool usability) ? usability : false;
                        // An amount of 0 or less is passed as an empty count string.
                        _SystemScript.IncorporatePrototypeUIInventory(data.Icon, item.Value.amount > 0 ? $"{item.Value.amount}" : string.Empty, menu, desc, data.ItemType, nam, item.Value.indexing, data.IgnoreFromInventorySlider, data.ShowQuantity, isUsable, data.ShowInteractKeybindInInventory);
                        index++;
                    }
                }
            }
            _SystemScript.SortInventory();
            _SystemScript.LoadInventoryUI();

        }
        else
        {
            ClearUI();
        }

        InventorySystem.InventoryUpdating = false;

    }
}
