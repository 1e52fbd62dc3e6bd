/*
 * Builds the extras item gallery from an icon database. Start fills EncounteredItems either from
 * every non-ignored database entry (debug unlock) or from item flags in the global save, then
 * creates slot buttons. With ShowAllItemSlots, each non-ignored entry gets a slot and the
 * encountered ones get their sprite; otherwise only encountered items get slots. Each slot is
 * named after its item ID, and UpdateItemViewer reads the selected button's name to fill the name,
 * description and image panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using static ItemIconDatabase;
using Newtonsoft.Json;

public class ExtrasInventorySection : MonoBehaviour
{
    [SerializeField]
    private ItemIconDatabase database;
    [SerializeField]
    private TextMeshProUGUI itemName;
    [SerializeField]
    private TextMeshProUGUI itemDescription;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Sprite defaultIconImage;
    [SerializeField]
    private GameObject slotTemplate;
    [SerializeField]
    private GameObject slotParent;

    [JsonProperty]
    private Dictionary<string, GameObject> slotItems = new Dictionary<string, GameObject>();


    [JsonProperty]
    private Dictionary<string, SpriteData> EncounteredItems = new Dictionary<string, SpriteData>();

    [SerializeField]
    private bool ShowAllItemSlots = true;

    [Header("For Debug")]
    [SerializeField]
    private bool UnlockAllItems = false;


    private void Start()
    {
        if (UnlockAllItems)
        {
            UnlockAll();
        }
        else
        {
            GetData();
        }
        DisplayItems();

        if (ShowAllItemSlots) 
        {
            PopulateSlotItems();
            UpdateAllSlotIcons();
        }
        else {
            PopulateSlotOfEncounteredItems();
        }
        

    }

    private void GetData()
    {

        Debug.LogError($"GameSaves Count: {GameLoader.GameSaves.Count}");


        EncounteredItems.Clear();

        foreach (var item in database.SpriteDatabase)
        {
            if (item.IgnoreInExtrasMenu == true) {
                continue;
            }
            if (GlobalSave.Current.HasInt($"{ExtraMenuManager.ITEMS_PREFIX}/{item.ID}/{ExtraMenuManager.ENCOUNTERED_SUFFIX}"))
            {
                // When the key holds 1, the value stored is the default left by the failed
                // TryGetValue, so the item counts as encountered through its key alone.
                if (!EncounteredItems.TryGetValue(item.ID, out var encountered))
                {
                    // Use GlobalSave.Current.GetInt to get the saved value
                    int encounteredValue = GlobalSave.Current.GetInt($"{ExtraMenuManager.ITEMS_PREFIX}/{item.ID}/{ExtraMenuManager.ENCOUNTERED_SUFFIX}", 0);

                    if (encounteredValue == 1)
                    {
                        EncounteredItems[item.ID] = encountered;
                    }
                }
            }
        }
    }

    private void DisplayItems()
    {

        Debug.LogError("Displaying EncounteredItems:");

        foreach (var item in EncounteredItems)
        {
            string spriteDataID = item.Key;
            database.TryGetDescription(spriteDataID, out var text);

        }
    }

    private void PopulateSlotItems()
    {
        foreach (var pair in slotItems)
        {
            // Old slots are destroyed before the map is cleared, so a repeated call does not leave
            // earlier buttons behind.
            Destroy(pair.Value);
        }
        slotItems.Clear();

        foreach (var item in database.SpriteDatabase)
        {
            if (item.IgnoreInExtrasMenu == true)
            {
                continue;
            }
            var temp = Instantiate(slotTemplate, slotParent.transform);
            temp.SetActive(true);
            temp.name = item.ID;
            // Child 0 holds the item icon and starts hidden; child 1 stays shown until the item
            // turns out to be encountered.
            temp.transform.GetChild(0).SetActive(false);
            temp.transform.GetChild(1).SetActive(true);
            slotItems[item.ID] = temp;
        }
    }

    private void UpdateAllSlotIcons()
    {
        foreach (var slot in slotItems.Values)
        {
            // Every slot first gets the default icon; encountered items that have a sprite then
            // switch to their own icon and hide child 1.
            slot.transform.GetChild(0).GetComponent<Image>().sprite = defaultIconImage;
        }

        foreach (var item in EncounteredItems)
        {
            string spriteDataID = item.Key;
            database.TryGetSprite(spriteDataID, out var sprite);
            
            if (sprite != null)
            {
                // The indexer cannot miss here, because EncounteredItems and slotItems are both
                // built from database entries that skip IgnoreInExtrasMenu.
                slotItems[spriteDataID].transform.GetChild(0).SetActive(true);
                slotItems[spriteDataID].transform.GetChild(1).SetActive(false);
                slotItems[spriteDataID].transform.GetChild(0).GetComponent<Image>().sprite = sprite;
            }
        }
    }

    private void PopulateSlotOfEncounteredItems()
    {
        foreach (var pair in slotItems)
        {
            Destroy(pair.Value);
        }
        slotItems.Clear();

        foreach (var item in EncounteredItems)
        {
            string spriteDataID = item.Key;
            var temp = Instantiate(slotTemplate, slotParent.transform);
            // Child visibility is left as the template has it; only the icon sprite is set, and
            // only when the database has one.
            temp.SetActive(true);
            temp.name = spriteDataID;

            slotItems[spriteDataID] = temp;

            database.TryGetSprite(spriteDataID, out var sprite);
            if (sprite != null)
            {
                slotItems[spriteDataID].transform.GetChild(0).GetComponent<Image>().sprite = sprite;
            }
        }
    }

    public void UpdateItemViewer()
    {
        // The selected object's name is used as the item ID, which works for slots because they
        // are named after their IDs.
        var button = EventSystem.current.currentSelectedGameObject;
        // Because the two tests are joined by &&, a key that is present always leads to the
        // unlocked view, whatever its value; UnlockAllItems does not affect this check.
        if (!GlobalSave.Current.HasInt($"{ExtraMenuManager.ITEMS_PREFIX}/{button.name}/{ExtraMenuManager.ENCOUNTERED_SUFFIX}")
            && GlobalSave.Current.GetInt($"{ExtraMenuManager.ITEMS_PREFIX}/{button.name}/{ExtraMenuManager.ENCOUNTERED_SUFFIX}", 0) != 1)
        {
            itemImage.enabled = false;
            // Locked view: the image is disabled, its first child is shown, and the name and
            // description are cleared.
            itemImage.gameObject.transform.GetChild(0).SetActive(true);
            itemName.text = string.Empty;
            itemDescription.text = string.Empty;
            return;
        }
        itemImage.enabled = true;
        itemImage.gameObject.transform.GetChild(0).SetActive(false);

        database.TryGetMenu(button.name, out var itemLiteral);
        itemName.text = itemLiteral;

        database.TryGetDescription(button.name, out var itemdesc);
        itemDescription.text = itemdesc;
        database.TryGetSprite(button.name, out var itemSprite);
        itemImage.sprite = itemSprite;
    }

    private void UnlockAll()
    {
        EncounteredItems.Clear();
        foreach (var item in database.SpriteDatabase)
        {
            if (item.IgnoreInExtrasMenu == true)
            {
                continue;
            }
            EncounteredItems[item.ID] = item;
        }
    }

    public List<UnityEngine.UI.Selectable> GetSlotSelectables()
    {
        List<Selectable> list = new List<Selectable>();
        foreach (var iconButton in slotItems)
        {
            // A slot without a Button adds null to the list.
            UnityEngine.UI.Selectable button = iconButton.Value.GetComponent<Button>();
            list.Add(button);
        }
        return list;
    }
}
