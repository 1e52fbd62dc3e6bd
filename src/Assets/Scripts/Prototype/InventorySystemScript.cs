/*
 * Singleton that shows the player's owned items in a grid of slots three columns wide, tracks the
 * selected slot, and reacts to move, interact and cancel input. InitializeInventory sizes the slot
 * list from GameSave's owned items, empties every slot and icon, has ProtottypeItemUI refresh, and
 * resets the selection. Entries are added through IncorporatePrototypeUIInventory and placed by
 * LoadInventoryUI. The first nine slots always remain, and later slots are shown only when filled,
 * enlarging the scroll content one row at a time; usable items are activated by identifier.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using System.Linq;
using RenveDor.Localization;
using UnityEngine.InputSystem;
using System;
using UnityEngine.Playables;

public class InventorySystemScript : SingletonMB<InventorySystemScript>
{
    #region Serealize Fields
    [SerializeField] private InventorySystemInteractions inventorySystemInteractions;
    #endregion
    #region Serealize Classes
    [System.Serializable]
    public class InventoryIcons
    {
        public string IconTitle;
        public Sprite Icon;
    }
    [System.Serializable]
    public class InventorySelectItems
    {
        public string identifier;
        /// <summary>
        /// Slot the item sits in; -1 lets LoadInventoryUI pick the first free slot.
        /// </summary>
        public int ItemIndex;
        public int IconsCollectionIndex;
        public Sprite Icon;
        public string ItemName;
        public string ItemDescription;
        public ItemType ItemType;
        public int ItemCount;
        public bool InInventoryUsable;
        public bool IgnoreFromInventorySlider;
        public bool ShowQuantity;
        public bool ShowInteractKeybindInInventory;
    }
    #endregion
    #region Private Fields
    /// <summary>
    /// Prefix for the GlobalSave keys; it is empty, so keys look like "ItemName0".
    /// </summary>
    private string PlayerID = "";
    /// <summary>
    /// Number of IncorporatePrototypeUIInventory calls since the last InitializeInventory.
    /// </summary>
    private int indx=0;
    /// <summary>
    /// Upper bound for selector movement; LoadInventoryUI sets it to the slot count.
    /// </summary>
    private int _ActiveSlots = 9;
    private List<GameObject> Objs = new List<GameObject>();
    private float _InputCooldown = 0.02f;
    #endregion
    #region Public Fields
    public bool isBuyAndSell = false;
    public List<InventoryIcons> IconsCollection = new List<InventoryIcons>();

    public List<GameObject> ListSlots = new List<GameObject>();
    public List<InventorySelectItems> InventoryItems = new List<InventorySelectItems>();
    private List<GameObject> itemObjectList = new List<GameObject>();
    /// <summary>
    /// Slot indices already holding an item, consulted by FindEmptySlotIndex.
    /// </summary>
    private HashSet<int> takenSlotIndexList = new HashSet<int>();
    public GameObject PrefabItemIcon;
    public GameObject PrefabListSlotsObject;
    public Transform ContentPanel;
    public GameObject PhonePrompt;
    public GameObject SketchbookPrompt;
    public GameObject UIDescriptionImage;
    public TMP_Text UIDescriptionText;
    public TMP_Text ItemName;
    private bool ReadyShow = false;
    [SerializeField] private RectTransform _ItemSelector;
    [SerializeField] private RectTransform _ItemSelector_Hover;
    [SerializeField] private int _SelectedItem = 0;
    [SerializeField] private SnapScrolling snapScroller;
    [SerializeField] private GameObject interactKey;
    [SerializeField] private UnityEvent onSelectionChange;
    [SerializeField] private UnityEvent onBatteryReload;
    [SerializeField] private SketchbookPanel SketchbookPanel;
    [SerializeField] private UnityEvent onSketchbookOpen;
    [SerializeField] private UnityEvent onSketchbookClosed;
    private Vector2 currentMovementDirection;
    /// <summary>
    /// The tutorial flags are static, so they outlive this instance. InitializeInventory then moves
    /// the item to the front and shows its prompt.
    /// </summary>
    public static void ActivatePhoneTutorial() 
    {
        _isPhoneTutorial = true;
    }
    public static void ActivateSketchbookTutorial() 
    {
        _isSketchbookTutoial = true;
    }
    public int GetSelectedItem() => _SelectedItem;
    public void SetSelectedItem(int index)
    {
        _SelectedItem = index;
        onSelectionChange?.Invoke();
    }

    private static bool _isPhoneTutorial;
    private static bool _isSketchbookTutoial;
    #endregion



    /// <summary>
    /// Rebuilds the inventory and registers input each time the panel is enabled; OnDisable removes
    /// the registration and closes an open sketchbook.
    /// </summary>
    private void OnEnable()
    {
        InitializeInventory();
        RegisterInput();
    }
    private void OnDisable()
    {
        UnregisterInput();
        if (SketchbookPanel.gameObject.activeInHierarchy) 
        {
            onSketchbookClosed?.Invoke();
            SketchbookPanel.DisableAfterClose();
        }
    }
    private void DisableSketch()
    {
        SketchbookPanel.gameObject.SetActive(false);
    }
    private bool hasAddedItemUseNoise;
    /// <summary>
    /// The use-noise flag lets item use add noise only once; each pause resets it.
    /// </summary>
    private void Start()
    {
        hasAddedItemUseNoise = false;
        if (SingletonMB<PauseMenu>.Instance)
        {
            SingletonMB<PauseMenu>.Instance.OnPause += ResetItemUseNoise;
        }
    }
    protected override void OnDestroy()
    {
        if (SingletonMB<PauseMenu>.Instance)
        {
            SingletonMB<PauseMenu>.Instance.OnPause -= ResetItemUseNoise;
        }
        base.OnDestroy();
    }
    private void ResetItemUseNoise()
    {
        hasAddedItemUseNoise = false;
    }

    public void InitializeInventory()
    {
        // Re-entry guard: returns at once while InventorySystem.InventoryUpdating is set, and sets
        // it itself.
        if (InventorySystem.InventoryUpdating)
        {
            return;
        }

        InventorySystem.InventoryUpdating = true;
        indx = 0;

        int newCounter = 0;
        Dictionary<string, GameSave.SavedItem> item = GameSave.Current.GetOwnedItems();
        if (item != null && item.Count > 0)
        {
            // Counts owned items that will get an icon. A key found in the icon database counts
            // unless flagged IgnoreFromInventory or lacking an icon. An unknown key counts if the
            // last segment of its saved sprite path is in the database; e.g. "Icons/Items/Battery"
            // is looked up as "Battery".
            foreach (var entry in item)
            {
                // Check if the item key exists in the icon database
                ItemIconDatabase.SpriteData data = null;
                SingletonSO<ItemIconDatabase>.Instance.TryGetSpriteData(entry.Key, out data);
                if (data == null)
                {
                    if (entry.Value.sprite != null)
                    {
                        string[] splitString = (entry.Value).sprite.Split("/");
                        ItemIconDatabase.SpriteData sdata;
                        if (SingletonSO<ItemIconDatabase>.Instance.TryGetSpriteData(splitString[splitString.Length - 1], out sdata))
                        {
                            newCounter++;
                        }
                    }
                }
                else
                {
                    if (!data.IgnoreFromInventory)
                        if (data.Icon != null)
                        {
                            newCounter++;
                        }
                }

            }
        }

        // Adds slots until there is one per counted item; extra slots stay until the cleanup
        // below.
        for (int i = ListSlots.Count; i < newCounter; i++)
        {
            GameObject newSlot = Instantiate(PrefabListSlotsObject, ContentPanel);
            ListSlots.Add(newSlot);
        }

        // Each slot learns its own index so a drop can report where the item landed.
        for (int i = 0; i < ListSlots?.Count; i++)
        {
            ListSlots[i].GetComponent<InventoryItemDrop>().index = i;
        }

        // Empties the item list and every slot before ProtottypeItemUI refreshes, so nothing from
        // the previous build remains.
        InventoryItems.Clear();
        takenSlotIndexList.Clear();
        for (int i = 0; i < ListSlots.Count; i++)
        {
            ListSlots[i].GetComponent<InventoryItemDrop>().itemObj = null;
            ListSlots[i].GetComponent<InventoryItemDrop>().UpdateItemCount();
            ListSlots[i].GetComponentInChildren<Text>().text = "";
        }

        for (int i = 0; i < itemObjectList?.Count; i++)
        {
            Destroy(itemObjectList[i]);
        }
        itemObjectList.Clear();

        GetComponent<ProtottypeItemUI>().UpdateUI();

        // Selection returns to the first slot on every rebuild.
        _SelectedItem = 0;
        MoveSelector(0);

        // Cleanup extra objects
        for (int i = ListSlots.Count - 1; i >= newCounter && i >= 9; i--)
        {
            // Removes slots from the end down to max(newCounter, 9): e.g. 14 slots with 5 items
            // leave 9, and 14 slots with 12 items leave 12.
            Destroy(ListSlots[i]);
            ListSlots.RemoveAt(i);
        }

        // The phone tutorial takes precedence and returns, so the two prompts never appear
        // together.
        if (_isPhoneTutorial)
        {
            SetItemAsFirst("Phone");
            PhonePrompt.SetActive(true);
            return;
        }
        if (_isSketchbookTutoial)
        {
            SetItemAsFirst("Sketchbook");
            SketchbookPrompt.SetActive(true);
        }
    }
    /// <summary>
    /// Matches by exact name or identifier substring and moves the first match to the front of the
    /// list. It then saves, empties all slots and icons, and rebuilds them with LoadInventoryUI;
    /// with no match nothing changes. Slot placement still follows each item's ItemIndex.
    /// </summary>
    private void SetItemAsFirst(string pickedItem) 
    {
        InventorySelectItems pick = null;
        foreach (var item in InventoryItems)
        {
            if (item.ItemName == pickedItem || item.identifier.Contains(pickedItem)) 
            {
                pick = item;
                break;
            }
        }

        if (pick != null) 
        {
            InventoryItems.Remove(pick);
            InventoryItems.Insert(0, pick);
            MoveSelector(0);
            SaveInventory();
            takenSlotIndexList.Clear();
            for (int i = 0; i < ListSlots.Count; i++)
            {
                ListSlots[i].GetComponent<InventoryItemDrop>().itemObj = null;
                ListSlots[i].GetComponent<InventoryItemDrop>().UpdateItemCount();
                ListSlots[i].GetComponentInChildren<Text>().text = "";
            }

            for (int i = 0; i < itemObjectList?.Count; i++)
            {
                Destroy(itemObjectList[i]);
            }
            itemObjectList.Clear();
            LoadInventoryUI();
        }
    }
    #region Functions for Inventory

    /// <summary>
    /// Writes the item count and, for each list position, the icon index, name, description, type
    /// name and count under keys ending in that position.
    /// </summary>
    public void SaveInventory()
    {
        GlobalSave.Current.SetInt("GotItemsCount" + PlayerID, InventoryItems.Count);

        for (int i = 0; i < InventoryItems.Count; i++)
        {
            GlobalSave.Current.SetInt("ItemsCountItemsCount" + PlayerID + i.ToString(), InventoryItems[i].IconsCollectionIndex);
            GlobalSave.Current.SetString("ItemName" + PlayerID + i.ToString(), InventoryItems[i].ItemName);
            GlobalSave.Current.SetString("ItemDescription" + PlayerID + i.ToString(), InventoryItems[i].ItemDescription);
            GlobalSave.Current.SetString("ItemType" + PlayerID + i.ToString(), InventoryItems[i].ItemType.ToString());
            GlobalSave.Current.SetInt("ItemCount" + PlayerID + i.ToString(), InventoryItems[i].ItemCount);
        }
    }

    /// <summary>
    /// Appends an entry without a slot or sprite; ItemCount is not set and stays 0.
    /// </summary>
    public void AddInventoryItem(int _IconsCollectionIndex, string _ItemName, string _ItemDescription, ItemType _ItemType, int _ItemCount)
    {
        InventorySelectItems InventoryItemsTemp = new InventorySelectItems();

        InventoryItemsTemp.IconsCollectionIndex = _IconsCollectionIndex;
        InventoryItemsTemp.ItemName = _ItemName;
        InventoryItemsTemp.ItemDescription = _ItemDescription;
        InventoryItemsTemp.ItemType = _ItemType;

        InventoryItems.Add(InventoryItemsTemp);

        SaveInventory();
    }

    public void ClearInventory()
    {
        InventoryItems.Clear();

        SaveInventory();
    }

    /// <summary>
    /// Places item i in slot i, with an icon from IconsCollection and its count as text. At least
    /// two slots are needed, because slot 1 sets the icon size (slot size minus 18 per axis), which
    /// is then applied to every object tagged "Item".
    /// </summary>
    public void DefaultInventoryTest()
    {
        Vector2 ChildTempOBJ_SizeDelta = new Vector2(ListSlots[1].GetComponent<RectTransform>().sizeDelta.x - 18, ListSlots[1].GetComponent<RectTransform>().sizeDelta.y - 18);
        for (int i = 0; i < InventoryItems.Count; i++)
        {
            GameObject currentItem = Instantiate(PrefabItemIcon, ListSlots[i].transform.position, Quaternion.Euler(0, 0, 0), ListSlots[i].transform);

            ListSlots[i].GetComponentInChildren<Text>().text = (InventoryItems[i].ItemCount).ToString();

            currentItem.GetComponent<Image>().sprite = IconsCollection[InventoryItems[i].IconsCollectionIndex].Icon;

            currentItem.GetComponent<Draggable>().ItemName = InventoryItems[i].ItemName;
            currentItem.GetComponent<Draggable>().ItemDescription = InventoryItems[i].ItemDescription;
            currentItem.GetComponent<Draggable>().ItemType = InventoryItems[i].ItemType;

            // Slots from index 9 on are shown. Each one whose index is divisible by 3 starts a row
            // and adds its height plus a third to the content, e.g. 90 + 30 = 120 for a 90-high
            // slot.
            if (i >= 9)
            {
                ListSlots[i].SetActive(true);

                float ContentSizeDelta_Height = 0f;
                float ContentHightToIncrease = 0f;
                if (i % 3 == 0)
                {
                    ContentSizeDelta_Height = ContentPanel.GetComponent<RectTransform>().sizeDelta.y + ListSlots[i].GetComponent<RectTransform>().sizeDelta.y;
                    ContentHightToIncrease = ListSlots[i].GetComponent<RectTransform>().sizeDelta.y / 3;
                    ContentSizeDelta_Height += ContentHightToIncrease;
                    ContentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ContentPanel.GetComponent<RectTransform>().sizeDelta.x, ContentSizeDelta_Height);
                }
            }
        }

        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Item"))
        {
            obj.GetComponent<RectTransform>().sizeDelta = ChildTempOBJ_SizeDelta;
        }
    }

    /// <summary>
    /// Builds one entry from loose values and records its slot as taken; counter must parse as an
    /// int, or int.Parse throws. indx grows the content at each new row from index 9 on, the same
    /// way DefaultInventoryTest does.
    /// </summary>
    public void IncorporatePrototypeUIInventory(Sprite ItemImage, string counter, string ItemName, string ItemDescription, ItemType itemType, string identifier, int index, bool ignoreFromInventorySlider, bool showQuantity, bool inInventoryUsable, bool showInteractKeybindInInventory)
    {
        InventorySystemScript.InventorySelectItems InventoryItemsTemp = new InventorySystemScript.InventorySelectItems();

        InventoryItemsTemp.IconsCollectionIndex = 0;
        InventoryItemsTemp.ItemName = ItemName;
        InventoryItemsTemp.Icon = ItemImage;
        InventoryItemsTemp.ItemDescription = ItemDescription;
        InventoryItemsTemp.ItemType = itemType;
        InventoryItemsTemp.ItemCount = int.Parse(counter);
        InventoryItemsTemp.ItemIndex = index;
        InventoryItemsTemp.identifier = identifier;
        InventoryItemsTemp.InInventoryUsable = inInventoryUsable;
        InventoryItemsTemp.IgnoreFromInventorySlider = ignoreFromInventorySlider;
        InventoryItemsTemp.ShowQuantity = showQuantity;
        InventoryItemsTemp.ShowInteractKeybindInInventory = showInteractKeybindInInventory;

        InventoryItems.Add(InventoryItemsTemp);
        takenSlotIndexList.Add(InventoryItemsTemp.ItemIndex);
        if (indx >= 9)
        {
            float ContentSizeDelta_Height = 0f;
            float ContentHightToIncrease = 0f;
            if (indx % 3 == 0)
            {
                ContentSizeDelta_Height = ContentPanel.GetComponent<RectTransform>().sizeDelta.y + ListSlots[indx].GetComponent<RectTransform>().sizeDelta.y;
                ContentHightToIncrease = ListSlots[indx].GetComponent<RectTransform>().sizeDelta.y / 3;
                ContentSizeDelta_Height += ContentHightToIncrease;

                ContentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ContentPanel.GetComponent<RectTransform>().sizeDelta.x, ContentSizeDelta_Height);
            }
        }

        indx++;
    }

    /// <summary>
    /// OrderBy is stable, so after the reversal items sharing an ItemType keep the reverse of their
    /// earlier order.
    /// </summary>
    public void SortInventory()
    {
        InventoryItems.Reverse();
        InventoryItems = InventoryItems.OrderBy(x => x.ItemType).ToList();
    }

    public void LoadInventoryUI()
    {
        Vector2 ChildTempOBJ_SizeDelta = new Vector2(ListSlots[1].GetComponent<RectTransform>().sizeDelta.x - 18, ListSlots[1].GetComponent<RectTransform>().sizeDelta.y - 18);

        // Slots 0 to 8 are always active; activatedUpTo marks the next slot to enable.
        int activatedUpTo = 8;
        for (int i = 0; i < InventoryItems.Count; i++)
        {
            // An item with ItemIndex -1 takes the lowest index not in takenSlotIndexList, or 0
            // when all are taken.
            int slotIndex = InventoryItems[i].ItemIndex == -1 ? FindEmptySlotIndex() : InventoryItems[i].ItemIndex;
            takenSlotIndexList.Add(slotIndex);
            GameObject currentItem = Instantiate(PrefabItemIcon, ListSlots[slotIndex].transform.position, Quaternion.Euler(0, 0, 0), ListSlots[slotIndex].transform);
            itemObjectList.Add(currentItem);
            var draggableComponent = currentItem.GetComponent<Draggable>();
            if (draggableComponent != null)
            {
                draggableComponent.ItemName = InventoryItems[i].ItemName;
                draggableComponent.ItemDescription = InventoryItems[i].ItemDescription;
                draggableComponent.ItemType = InventoryItems[i].ItemType;
                draggableComponent.ItemCount = InventoryItems[i].ShowQuantity ? InventoryItems[i].ItemCount : -1;
                draggableComponent.ItemID = InventoryItems[i].identifier;
                draggableComponent.Index = InventoryItems[i].ItemIndex;
                draggableComponent.parentToReturnTo = ListSlots[slotIndex].transform;
                draggableComponent.InInvetoryUsable = InventoryItems[i].InInventoryUsable;
                draggableComponent.RefreshPosition();
                ListSlots[slotIndex].GetComponent<InventoryItemDrop>().itemObj = draggableComponent;
            }
            // Count text stays empty for hidden quantities and for a count of exactly 1.
            ListSlots[slotIndex].GetComponentInChildren<Text>().text = InventoryItems[i].ShowQuantity && InventoryItems[i].ItemCount != 1 ? InventoryItems[i].ItemCount.ToString() : "";

            currentItem.GetComponent<Image>().sprite = InventoryItems[i].Icon;

            // Records the item's ItemIndex against its identifier in GameSave.
            GameSave.Current.SetItemIndex(InventoryItems[i].identifier, InventoryItems[i].ItemIndex);
            // When the list position or the slot is 9 or more, every slot from activatedUpTo to
            // the larger of the two is enabled, and the content grows at each index divisible by
            // 3. Example: a first such item at slot 11 enables slots 8 through 11 and grows the
            // content once, at 9.
            if (i >= 9 || slotIndex >= 9)
            {
                int tempI = i > slotIndex ? i : slotIndex;
                for (int h = activatedUpTo; h <= tempI; h++)
                {
                    activatedUpTo = h + 1;
                    ListSlots[h].SetActive(true);

                    float ContentSizeDelta_Height = 0f;
                    float ContentHightToIncrease = 0f;
                    if (h % 3 == 0)
                    {
                        ContentSizeDelta_Height = ContentPanel.GetComponent<RectTransform>().sizeDelta.y + ListSlots[h].GetComponent<RectTransform>().sizeDelta.y;
                        ContentHightToIncrease = ListSlots[h].GetComponent<RectTransform>().sizeDelta.y / 3;
                        ContentSizeDelta_Height += ContentHightToIncrease;
                        ContentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ContentPanel.GetComponent<RectTransform>().sizeDelta.x, ContentSizeDelta_Height);
                    }

                }
            }
        }

        // Slots from 9 on that ended up empty are hidden again.
        for (int i = 9; i < ListSlots.Count; i++)
        {
            if (ListSlots[i].GetComponent<InventoryItemDrop>().itemObj == null)
            {
                ListSlots[i].SetActive(false);
            }
        }
        // The navigation bound is the full slot count, hidden slots included.
        _ActiveSlots = ListSlots.Count;
    }

    /// <summary>
    /// Called after a drag: stores the new slot index on the entry whose identifier matches the
    /// dragged item; with no match nothing changes.
    /// </summary>
    public void UpdateSlotData(int Index, Draggable draggable)
    {

        InventorySelectItems slotItem = InventoryItems.Find(x => x.identifier == draggable.ItemID);
        if (slotItem != null)
            slotItem.ItemIndex = Index;

    }

    /// <summary>
    /// Returns the lowest untaken slot index, or 0 when every slot is taken.
    /// </summary>
    private int FindEmptySlotIndex()
    {
        for (int i = 0; i < ListSlots?.Count; i++)
        {
            if (!takenSlotIndexList.Contains(i))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Destroys every object tagged "Item" in the scene, then rebuilds the icons with
    /// DefaultInventoryTest.
    /// </summary>
    public void RefreshItem()
    {
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Item"))
        {
            Destroy(g);
        }
        DefaultInventoryTest();

    }
    /// <summary>
    /// Shows the item's icon and its localized name and description; each UI piece is skipped when
    /// not assigned.
    /// </summary>
    public void SetDescription(InventorySelectItems item, int Index = -1)
    {
        if (UIDescriptionImage != null)
        {
            UIDescriptionImage.SetActive(true);
            UIDescriptionImage.GetComponent<Image>().sprite = item.Icon;
        }

        if (UIDescriptionText != null)
        {
            UIDescriptionText.text = LocalizationManager.Get(item.ItemDescription);
        }

        if (ItemName != null)
        {
            ItemName.text = LocalizationManager.Get(item.ItemName);
        }
    }
    #endregion

    #region Functions for selection

    /// <summary>
    /// Returns the first list position with exactly this name, or 0 when none matches, so
    /// MoveSelectorToIndex then selects the first slot.
    /// </summary>
    private int FindItemIndex(string itemName)
    {
        for (int i = 0; i < InventoryItems.Count; i++)
        {
            if (itemName == InventoryItems[i].ItemName)
            {
                return i;
            }
        }
        return 0;
    }

    public void MoveSelectorToIndex(string itemName)
    {
        int ind = FindItemIndex(itemName);
        if (ind >= 0)
        {
            MoveSelector(ind);
        }
    }
    /// <summary>
    /// Index is both a slot index and a list position: the selector and snap target use
    /// ListSlots[Index], while the description uses InventoryItems[Index]. The activate button
    /// appears only for an in-inventory-usable item while Oswald can move and is active, or is
    /// hiding. An empty position hides the button, key hint, image and texts.
    /// </summary>
    public void MoveSelector(int Index)
    {
        if (!_ItemSelector.gameObject.activeSelf)
            _ItemSelector.gameObject.SetActive(true);
        _ItemSelector.parent = ListSlots[Index].transform;
        _ItemSelector.anchoredPosition = Vector2.zero;

        if (InventoryItems?.ElementAtOrDefault(Index) != null)
        {
            SetDescription(InventoryItems[Index]);
            if (InventoryItems[Index].InInventoryUsable && ((SingletonMB<GameManager>.Instance.Oswald.CanMove && SingletonMB<GameManager>.Instance.Oswald.isActiveAndEnabled) || SingletonMB<GameManager>.Instance.Oswald.IsHiding))
            {
                _ItemActivateButton.gameObject.SetActive(true);
                _ItemActivateButton.parent = ListSlots[Index].transform;
                _ItemActivateButton.anchoredPosition = Vector2.zero;
                _ItemActivateButton.SetAsLastSibling();
            }
            else
            {
                if (_ItemActivateButton.gameObject.activeSelf)
                    _ItemActivateButton.gameObject.SetActive(false);
            }
            if (InventoryItems[Index].ShowInteractKeybindInInventory)
                interactKey.SetActive(true);
            else
                interactKey.SetActive(false);
        }
        else
        {
            if (_ItemActivateButton.gameObject.activeSelf)
                _ItemActivateButton.gameObject.SetActive(false);
            if (interactKey.activeSelf)
                interactKey.SetActive(false);
            UIDescriptionImage.SetActive(false);
            UIDescriptionText.text = "";
            ItemName.text = "";
        }
        snapScroller.SnapTo(ListSlots[Index].GetComponent<RectTransform>());
    }

    /// <summary>
    /// Moves the activate button to last sibling so it stays drawn above the hover marker.
    /// </summary>
    public void MoveSelector_Hover(int Index)
    {
        _ItemSelector_Hover.parent = ListSlots[Index].transform;
        _ItemSelector_Hover.anchoredPosition = Vector2.zero;
        if (_ItemActivateButton.gameObject.activeSelf)
            _ItemActivateButton.SetAsLastSibling();
    }

    public void MoveSelector_ExitHover() => _ItemSelector_Hover.gameObject.SetActive(false);

    private bool _AllowInput = true;
    /// <summary>
    /// True during the short cooldown after each move or interact check.
    /// </summary>
    private bool _IsProcessingInput = false;
    /// <summary>
    /// Input is ignored while inactive, during the cooldown, while the pause panel is closing, or
    /// on cancel, and with the sketchbook open it turns pages. Otherwise the stick snaps to one
    /// axis with a 0.5 deadzone: (0.8, 0.3) becomes (1, 0), while (0.4, 0.3) clears the remembered
    /// direction. A held direction repeats only on a new started phase. Left and right move by 1
    /// and up and down by 3, staying within 0 to _ActiveSlots - 1; e.g. up from 4 gives 1, and up
    /// from 1 stays at 1.
    /// </summary>
    private bool OnMoveInput(InputAction.CallbackContext context)
    {
        if (_AllowInput && !_IsProcessingInput 
            && gameObject.activeInHierarchy
            && !SingletonMB<PauseMenu>.Instance.pausePanelClosing)
        {
            if ((context.canceled))
                return false;
            Vector2 inputDirection = context.ReadValue<Vector2>();
            // When sketchbook panel is opened.
            if (SketchbookPanel.gameObject.activeInHierarchy) 
            {
                SketchbookPanel.TurnPage(inputDirection);
                return false;
            }

            // Process input snapping to create "buckets"
            if (Mathf.Abs(inputDirection.x) > Mathf.Abs(inputDirection.y) && Mathf.Abs(inputDirection.x) > 0.5f)
            {
                inputDirection.x = Math.Sign(inputDirection.x);
                inputDirection.y = 0f;
            }
            else if (Mathf.Abs(inputDirection.y) > Mathf.Abs(inputDirection.x) && Mathf.Abs(inputDirection.y) > 0.5f)
            {
                inputDirection.y = Math.Sign(inputDirection.y);
                inputDirection.x = 0f;
            }
            else
            {
                currentMovementDirection = Vector2.zero;
                return false;
            }

            // Prevent that the player needs to redo an input direction that is already processing
            if (inputDirection == currentMovementDirection && !context.started)
                return false;
            currentMovementDirection = inputDirection;

            StartCoroutine(InputCooldown(_InputCooldown));

            int originInd = _SelectedItem;

            if (currentMovementDirection.x > 0f && _SelectedItem + 1 < _ActiveSlots)
            {
                _SelectedItem++;
            }
            else if (currentMovementDirection.x < 0f && _SelectedItem - 1 >= 0)
            {
                _SelectedItem--;
            }
            else if (currentMovementDirection.y > 0f && _SelectedItem - 3 >= 0)
            {
                _SelectedItem -= 3;
            }
            else if (currentMovementDirection.y < 0f && _SelectedItem + 3 < _ActiveSlots)
            {
                _SelectedItem += 3;
            }
            // onSelectionChange fires even when the selection did not move; the selector itself
            // only moves when it did.
            onSelectionChange?.Invoke();
            StartCoroutine(InputCooldown(_InputCooldown));
            if (originInd != _SelectedItem)
                MoveSelector(_SelectedItem);
        }
        return false;
    }

    /// <summary>
    /// A realtime wait, so the cooldown also ends while the time scale is 0.
    /// </summary>
    private IEnumerator InputCooldown(float Cooldown)
    {
        _IsProcessingInput = true;
        yield return new WaitForSecondsRealtime(Cooldown);
        _IsProcessingInput = false;
    }
    #endregion
    #region Functions for Usable Items
    [SerializeField] private RectTransform _ItemActivateButton;
    /// <summary>
    /// Only the started phase of interact activates, so holding the button uses the item once.
    /// </summary>
    private bool OnInteract(InputAction.CallbackContext context)
    {
        if (context.started && !_IsProcessingInput && InventoryItems?.ElementAtOrDefault(_SelectedItem) != null && InventoryItems[_SelectedItem].InInventoryUsable)
        {
            ActivateItem(InventoryItems[_SelectedItem].identifier);
        }
        return false;
    }

    /// <summary>
    /// Skipped while a text box is visible, the panel is inactive or the pause panel is closing.
    /// The branches test the identifier by substring in a fixed order, so an identifier containing
    /// "Phone" never reaches the battery, sketchbook or lookup branches.
    /// </summary>
    private void ActivateItem(string ItemIdentifier)
    {
        if (SingletonMB<TextBox>.Instance.IsInView || !gameObject.activeInHierarchy || SingletonMB<PauseMenu>.Instance.pausePanelClosing)
            return;

        // Noise is added only on the first use since the last pause.
        if (SingletonMB<NoiseSystem>.Instance && !hasAddedItemUseNoise)
        {
            SingletonMB<NoiseSystem>.Instance.AddNoise(NoiseType.UsingAnObject);
            hasAddedItemUseNoise = true;
        }
        // The phone opens only while Oswald can move and is active, or is hiding, and Bonnie is
        // not chasing. It ends the phone tutorial, closes the pause menu, then opens the phone.
        if (ItemIdentifier.Contains("Phone") && ((SingletonMB<GameManager>.Instance.Oswald.CanMove && SingletonMB<GameManager>.Instance.Oswald.isActiveAndEnabled) || SingletonMB<GameManager>.Instance.Oswald.IsHiding) && !SingletonMB<BonnieController>.Instance.IsChasingMode)
        {
            if (_isPhoneTutorial) 
            {
                _isPhoneTutorial = false;
                Destroy(PhonePrompt);
            }
            SingletonMB<PauseMenu>.Instance.ForceClose();
            MechanicPhoneDialing.OpenPhone();
        }
        else if (ItemIdentifier.Contains("Battery"))
        {
            // A battery is used only when an adventure PC exists and flashlight reload is allowed;
            // the inventory is rebuilt afterwards.
            if (AdventurePC.Instance && GameSave.Current.AllowedFlashlightReload)
            {
                ConsumeItem(ItemIdentifier);
                SingletonMB<BatterySystem>.Instance.AddBatteryBar();
                onBatteryReload?.Invoke();
                InitializeInventory();
            }
        }
        else if (ItemIdentifier.Contains("Sketchbook") && !SketchbookPanel.gameObject.activeInHierarchy)
        {
            if (_isSketchbookTutoial) 
            {
                _isSketchbookTutoial = false;
                Destroy(SketchbookPrompt);
            }
            SketchbookPanel.gameObject.SetActive(true);
            onSketchbookOpen?.Invoke();
        }
        else if (inventorySystemInteractions.Contains(ItemIdentifier))
        {
            inventorySystemInteractions.Interact(ItemIdentifier);
        }
    }

    /// <summary>
    /// An amount of 1 removes the item from GameSave and more than 1 decrements it; otherwise the
    /// save is unchanged. The UI is rebuilt in every case.
    /// </summary>
    public void ConsumeItem(string ID)
    {
        if (GameSave.Current.GetOwnedItem(ID).amount == 1)
            GameSave.Current.GetOwnedItems().Remove(ID);
        else if (GameSave.Current.GetOwnedItem(ID).amount > 1)
            GameSave.Current.GetOwnedItem(ID).amount--;
        InitializeInventory();
    }
    #endregion

    #region Control Handling
    /// <summary>
    /// On the performed phase of cancel, closes the sketchbook if it is open.
    /// </summary>
    private bool OnCancelInteract(InputAction.CallbackContext arg) 
    {
        if (arg.performed)
            if (SketchbookPanel.gameObject.activeInHierarchy) 
            {
                onSketchbookClosed?.Invoke();
                SketchbookPanel.DisableAfterClose();
            }
        return false;
    }
    /// <summary>
    /// Deregister in UnregisterInput must get the same keys and priority numbers for these handlers
    /// to be removed.
    /// </summary>
    private void RegisterInput()
    {
        GameInput.Register(GameInput.KeyMap.Move, 200000, OnMoveInput);
        GameInput.Register(GameInput.KeyMap.Interact, 600000, OnInteract);
        GameInput.Register(GameInput.KeyMap.Cancel, 700000, OnCancelInteract);
    }
    private void UnregisterInput()
    {
        GameInput.Deregister(GameInput.KeyMap.Move, 200000, OnMoveInput);
        GameInput.Deregister(GameInput.KeyMap.Interact, 600000, OnInteract);
        GameInput.Deregister(GameInput.KeyMap.Cancel, 700000, OnCancelInteract);
    }
    #endregion

}
