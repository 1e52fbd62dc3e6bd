/*
 * Shows a horizontal carousel of inventory items above an interactable and lets the player cycle
 * through the items or cancel. MoveSliderToInteractLocation places and shows the slider, records
 * the required item names and the interactable, then starts InitializeItemList. InitializeItemList
 * rebuilds one UI item for each inventory entry not flagged as ignored, selects the first one and
 * registers the input handlers. Slide moves the row one slot per step and wraps at both ends,
 * while Scroll animates the move and blocks further slides. DisableInventorySlider clears the
 * items, hides the slider and deregisters input one frame later.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using static UnityEngine.UI.Image;
using System.Linq;
using LazyMagic;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Action = System.Action;

public class InventorySlider : SingletonMB<InventorySlider> {

    [SerializeField] GameObject _Slider;
    [SerializeField] InventorySystemScript _Inventory;
    [SerializeField] TextBox.Message _Message;
    [SerializeField] float _TextboxBlockerDelay;

    [Space] [Header("Required:")] [SerializeField] GameObject itemToInstatiate;
    [Header("Required:")] [SerializeField] TextMeshProUGUI _NameLabel;
    [Header("Required:")] [SerializeField] TextMeshProUGUI _ItemCount;
    [Header("Required:")] [SerializeField] Sprite defaultIcon;
    [Header("Required:")] [SerializeField] GameObject _QIcon;
    [Header("Required:")] [SerializeField] GameObject _EIcon;
    [Header("Required:")] [SerializeField] RectTransform _AllItemsParent;
    [Header("Required:")] [SerializeField] UnityEngine.UI.HorizontalLayoutGroup allItemsLayoutGroup;


    /// <summary>
    /// UI items in row order, which _SelectedItem indexes. Awake fills the list from existing
    /// children, and each rebuild replaces it.
    /// </summary>
    [SerializeField]  List<ItemInteractable> _AllItems = new List<ItemInteractable>();

    [SerializeField] int _SelectedItem = 0;

    /// <summary>
    /// Distance in UI units between neighbouring items, set in Start to 100 plus the layout
    /// spacing.
    /// </summary>
    float _Width;
    /// <summary>
    /// True while Scroll runs, so Slide ignores input until the row settles.
    /// </summary>
    bool _Scrolling = false;

    bool _SliderActive;
    bool _Initializing = true;
    Vector2 _DefaultPosition;
    List<string> _RequiredItemNames;
    ItemInteractable _CurrentSelectedItemInteractable;
    ManagedInteractable _CurrentInteractable;

    [Header("Events")] [SerializeField] UnityEvent onSelectionChanged;
    [SerializeField] UnityEvent onItemSelect;

    public bool CanUse()
    {
        return _CurrentInteractable != null;
    }
    [Header("Debug Item To Add: ")] [SerializeField] string _debugItem;
    void Add_Item() => AddItem();
    void Remove_Item() => RemoveItem();
    void RemoveAll() => RemoveAllItems();
    protected override void Awake()
    {
        base.Awake();

        // Existing item children are picked up here so that the first rebuild destroys them along
        // with everything else.
        var all = _AllItemsParent.gameObject.GetComponentsInChildren<ItemInteractable>().ToList();
        _AllItems = all;
    }

    void Start()
    {
        // Each slot counts as 100 units wide; for example, with a spacing of 20, one step moves
        // the row 120 units.
        _Width = 100 + allItemsLayoutGroup.spacing;
        _Slider.SetActive(false);
        _DefaultPosition = new Vector2(_Width, _AllItemsParent.anchoredPosition.y);
    }

    void AddItem()
    {
        GameSave.Current.SetOwnedItem(_debugItem, 1);
    }

    void RemoveItem()
    {
        GameSave.Current.SetOwnedItem(_debugItem, -1);
    }

    void RemoveAllItems()
    {
        foreach (var item in GameSave.Current.GetOwnedItems().Keys.ToList())
        {
            GameSave.Current.SetOwnedItem(item, -1);
        }
    }

    IEnumerator InitializeItemList()
    {
        _Initializing = true;
        // The interactable is saved and restored around the clear because
        // SetItemSliderEmptyInventory sets it to null.
        var currentInteractable = _CurrentInteractable;
        SetItemSliderEmptyInventory();
        _CurrentInteractable = currentInteractable;
        _Inventory.InitializeInventory();

        // InventoryItems is read only after the inventory system reports that it has finished
        // updating.
        yield return new WaitUntil(()=>!InventorySystem.InventoryUpdating);
        // index counts only the items actually added, so it matches positions in the cleared
        // _AllItems even while skipped entries advance i alone.
        int index = 0;
        for (int i = 0; i < _Inventory.InventoryItems.Count; i++)
        {
            if (_Inventory.InventoryItems[i].IgnoreFromInventorySlider == false)
            {
                GameObject _Item =
                    Instantiate(itemToInstatiate, Vector3.zero, Quaternion.identity, _AllItemsParent);
                _Item.GetRectTransform().LeanSetLocalPosZ(0);

                _AllItems.Add(_Item.GetComponent<ItemInteractable>());

                // The quantity shows only when the count is not 1 and the entry allows it; for
                // example, a count of 3 with ShowQuantity shows, and a count of 1 never does.
                bool show = _Inventory.InventoryItems[i].ItemCount != 1 &&
                            _Inventory.InventoryItems[i].ShowQuantity;

                _AllItems[index].Initialize(
                    _Inventory.InventoryItems[i].identifier,
                    _Inventory.InventoryItems[i].ItemName,
                    _Inventory.InventoryItems[i].ItemCount,
                    _Inventory.InventoryItems[i].Icon,
                    show);
                index++;
            }
        }

        // Selection resets to 0 and the row is centred before the handlers register and the first
        // item's label is shown.
        ResetAllToDefault();
        MoveToCentre();
        RegisterInput();

        UpdateSelection(0);

        _Initializing = false;

        
    }

    void ResetAllToDefault()
    {
        _SelectedItem = 0;
        _QIcon.SetActive(false);
        _EIcon.SetActive(false);
        UpdateSelection(0);
    }

    /// <summary>
    /// Destroys every item object, shows the empty label, hides both arrow icons and forgets the
    /// interactable. With an already empty list it returns early and leaves the label and
    /// _CurrentInteractable untouched.
    /// </summary>
    void SetItemSliderEmptyInventory()
    {
        //delete all existing items
        if (_AllItems.Count == 0)
        {
            return;
        }

        for (int i = 0; i < _AllItems.Count; i++)
        {
            var _items = _AllItems[i].gameObject;
            // Unity's null check skips item objects that are already destroyed.
            if (_items)
            {
                Destroy(_items);
            }
        }

        //show no items
        _NameLabel.text = "No Items Available";
        _ItemCount.text = string.Empty;
        _EIcon.gameObject.SetActive(false);
        _QIcon.gameObject.SetActive(false);
        _AllItems.Clear();
        _CurrentInteractable = null;
    }

    void OnDisable()
    {
        UnregisterInput();
    }

    /// <summary>
    /// This coroutine finishes after one frame, but the list rebuild runs as its own coroutine, so
    /// the items are not ready when it ends.
    /// </summary>
    public IEnumerator MoveSliderToInteractLocation(Vector3 pos, List<string> _ItemNames,
        ManagedInteractable Interactable)
    {
        // The names are copied, so later changes to the caller's list do not affect
        // HasRequiredItem.
        _RequiredItemNames = new List<string>(_ItemNames);
        _Slider.transform.position = new Vector3(pos.x, pos.y + 1, pos.z);
        _CurrentInteractable = Interactable;
        
        if (!_Slider.transform.GetChild(0).gameObject.activeSelf)
        {
            _Slider.transform.GetChild(0).gameObject.SetActive(true);
        }

        _Slider.gameObject.SetActive(true);
        StartCoroutine(InitializeItemList());

        yield return null;
    }


    /// <summary>
    /// Returns true only when the selected index is valid and that item's ItemName equals one of
    /// the required names; an empty required list gives false.
    /// </summary>
    public bool HasRequiredItem()
    {
        if (_SelectedItem < 0 || _SelectedItem >= _AllItems.Count)
        {
            return false;
        }

        //check all required items, against the currently selected item name in the list.
        for (int i = 0; i < _RequiredItemNames.Count; i++)
        {
            if (_AllItems[_SelectedItem].ItemName == _RequiredItemNames[i]) {
               return true;
            }
        }

        //the item could not be found, or there were no items in the inventory
        return false;
    }

    /// <summary>
    /// The waiting flag is cleared first, while the reference still exists, because
    /// SetItemSliderEmptyInventory may set it to null.
    /// </summary>
    public void DisableInventorySlider()
    {
        if (_CurrentInteractable)
        {
            _CurrentInteractable.waitingOnSliderSelection = false;
        }

        SetItemSliderEmptyInventory();

        _Slider.gameObject.SetActive(false);
        // Deregistration is put off by one frame, so the handlers stay registered for the rest of
        // the current frame.
        StartCoroutine(DelayedUnregisterInput());
    }


    void UpdateSelection(int index)
    {
        // An empty list yields no selection, which sends the slider into the empty-inventory
        // state.
        _CurrentSelectedItemInteractable = _AllItems.Count > 0 ? _AllItems[index] : null;

        if (!_CurrentSelectedItemInteractable)
        {
            SetItemSliderEmptyInventory();
            return;
        }

        
        // The label shows the game object's name, whereas HasRequiredItem compares ItemName.
        _NameLabel.text = _CurrentSelectedItemInteractable.gameObject.name;
        if (_AllItems[index].showQuantity && _CurrentSelectedItemInteractable.itemCount > 1)
        {
            _ItemCount.text = _CurrentSelectedItemInteractable.itemCount.ToString();
        }
        else
        {
            _ItemCount.text = string.Empty;
        }
        

        // The arrow icons appear only with two or more items; ResetAllToDefault hides them
        // beforehand, so a single item leaves them hidden.
        if (_AllItems.Count > 1)
        {
            _QIcon.SetActive(true);
            _EIcon.SetActive(true);
        }
         
    }

    void MoveToCentre()
    {
        // Puts the row at a fixed x of -50 and y of 0, whatever the item count.
        _AllItemsParent.anchoredPosition = new Vector3(-50, 0, 0);
    }

    /// <summary>
    /// Only the sign of Increment picks the direction, and each call moves one item. Forward shifts
    /// the row left by _Width; past the last item it shifts right by _Width times (count - 1) and
    /// selects item 0. For example, with 4 items and a width of 120, a forward slide from item 3
    /// shifts by +360. Backward mirrors this.
    /// </summary>
    public void Slide(int Increment)
    {
        // Ignored while a scroll animation runs, or when there is exactly one item to show.
        if (_Scrolling || _AllItems.Count == 1)
        {
            return;
        }

        if (Increment > 0)
        {
            if (_SelectedItem + Increment <= _AllItems.Count - 1)
            {

                StartCoroutine(Scroll(new Vector2(_AllItemsParent.anchoredPosition.x - _Width, _AllItemsParent.anchoredPosition.y), .1f));
                _SelectedItem++;
                onSelectionChanged?.Invoke();
            }
            else
            {
                StartCoroutine (Scroll(new Vector2(_AllItemsParent.anchoredPosition.x + (_Width * (_AllItems.Count-1)), _AllItemsParent.anchoredPosition.y), .1f));
                _SelectedItem = 0;
                onSelectionChanged?.Invoke();
            }
        }
        else
        {
            if (_SelectedItem + Increment >= 0)
            {
                StartCoroutine (Scroll(new Vector2(_AllItemsParent.anchoredPosition.x + _Width, _AllItemsParent.anchoredPosition.y), .1f));
                _SelectedItem--;
                onSelectionChanged?.Invoke();
            }
            else
            {
                StartCoroutine(Scroll(new Vector2(_AllItemsParent.anchoredPosition.x - (_Width * (_AllItems.Count-1)), _AllItemsParent.anchoredPosition.y), .1f));
                _SelectedItem = _AllItems.Count - 1;
                onSelectionChanged?.Invoke();
            }
        }

        UpdateSelection(_SelectedItem);
    }

    /// <summary>
    /// Lerps the row from its current position to EndPos over Length seconds and hides the count
    /// label meanwhile. It then snaps to EndPos exactly, because the last lerp step stops short of
    /// 1.
    /// </summary>
    IEnumerator Scroll(Vector2 EndPos, float Length)
    {
        _ItemCount.gameObject.SetActive(false);
        _Scrolling = true;
        float _elapsedTime = 0f;
        Vector2 _startingPos = _AllItemsParent.anchoredPosition;

        while (_elapsedTime < Length)
        {
            _AllItemsParent.anchoredPosition = Vector2.Lerp(_startingPos, EndPos, _elapsedTime / Length);
            _elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        _ItemCount.gameObject.SetActive(true);
        
        _AllItemsParent.anchoredPosition = EndPos;
        _Scrolling = false;
    }

    public void DisplayCantUseText()
    {
        // Put off until a TextBox instance exists; then it stops the player, closes any menu and
        // shows the message with a blocker delay of 0.25 s.
        UnityEngineExtensions.InvokeDelayed(EasyUnityInternals.EasySingleton.GetInstance, new WaitUntil(() => TextBox.Instance), () =>
        {
            AdventurePC.Instance?.Stop();
            MenuController.Instance?.CloseMenu();
            TextBox.Instance.overrideBlockerDelay = .25f;
            TextBox.Show(_Message, true, true);
        });
    }

    /// <summary>
    /// The caller must make sure the list holds an item at _SelectedItem, since the index is used
    /// as it is.
    /// </summary>
    public ItemInteractable SelectedItem() {
    
        return _AllItems[_SelectedItem];
    }
    public void UseItem()
    {
        if (!_CurrentInteractable)
        {
            return;
        }
        // _CurrentInteractable is cleared before disabling, so DisableInventorySlider does not
        // reset the interactable's waiting flag; onItemSelect fires after the slider is hidden.
        _CurrentInteractable = null;
        DisableInventorySlider();
        onItemSelect?.Invoke();
    }
    
    public bool OnTabNext (InputAction.CallbackContext ctx) {
        // Acts only on the performed phase and only while the slider is shown, then plays the E
        // icon's Click animation.
        if (ctx.performed && SliderActive()) {
            Slide(1);
            _EIcon.GetComponent<Animator>().Play("Click");
        } 
        return false;
    } 
    public bool OnTabPrevious (InputAction.CallbackContext ctx) {
        if (ctx.performed && SliderActive()) {
            Slide(-1);
            _QIcon.GetComponent<Animator>().Play("Click");
        } 
        return false;
    } 

    public bool OnInteract(InputAction.CallbackContext ctx)
    {
        if (ctx.performed)
        {
            if (HasRequiredItem())
            {
                Debug.LogError("Success!");
            }
            else
            {
                Debug.LogError("Fail");
            }
        }
        
        return false;
    }
    /// <summary>
    /// Cancel, Pause and ViewObjectives all route here, and unlike the tab handlers it returns
    /// true.
    /// </summary>
    public bool OnCancel(InputAction.CallbackContext ctx) {
        if (ctx.performed && SliderActive()) {
            DisableInventorySlider();
        }
        return true;
    }

    /// <summary>
    /// UnregisterInput mirrors these five registrations with the same keys, number and handlers.
    /// </summary>
    void RegisterInput() {
        GameInput.Register(GameInput.KeyMap.TabNext, 110000, OnTabNext);
        GameInput.Register(GameInput.KeyMap.TabPrevious, 110000, OnTabPrevious);
        GameInput.Register(GameInput.KeyMap.Cancel, 110000, OnCancel);
        GameInput.Register(GameInput.KeyMap.Pause, 110000, OnCancel);
        GameInput.Register(GameInput.KeyMap.ViewObjectives, 110000, OnCancel);
    }

    void UnregisterInput() {
        GameInput.Deregister(GameInput.KeyMap.TabNext, 110000, OnTabNext);
        GameInput.Deregister(GameInput.KeyMap.TabPrevious, 110000, OnTabPrevious);
        GameInput.Deregister(GameInput.KeyMap.Cancel, 110000, OnCancel);
        GameInput.Deregister(GameInput.KeyMap.Pause, 110000, OnCancel);
        
        GameInput.Deregister(GameInput.KeyMap.ViewObjectives, 110000, OnCancel);
    } 

    IEnumerator DelayedUnregisterInput() {
        yield return null;
        UnregisterInput();
    }

    public bool SliderActive()
    {
        // This reflects the slider object's own active flag, not whether its parents are active.
        return _Slider.gameObject.activeSelf;
    }
}
