/*
 * Binds one inventory entry to a UI slot. Either Initialize overload stores an id, display name,
 * icon, count and quantity flag in private fields. It then shows the icon and name through the
 * serialized Image and TextMeshPro label, renames the GameObject after the name and activates it.
 * The public getters expose the stored values read-only.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemInteractable : MonoBehaviour
{
    private string _itemName = string.Empty;
    private string _itemId = string.Empty;
    private int _ItemCount;
    private bool _showQuantity;
    private Sprite _sprite; 
    /// <summary>
    /// Both serialized UI references must be assigned, because each Initialize overload writes to
    /// them unconditionally.
    /// </summary>
    [SerializeField]
    private Image imageComponent;
    [SerializeField]
    private TextMeshProUGUI textMeshProUGUIcomponent;
    public string ItemName { get { return _itemName; } }
    public string ItemId { get { return _itemId; } }
    public int itemCount { get { return _ItemCount; } }
    public bool showQuantity { get { return _showQuantity; } }

    /// <summary>
    /// Takes id, name, icon and quantity flag from the database entry; only the count comes from
    /// the caller.
    /// </summary>
    public void Initialize(ItemIconDatabase.SpriteData data, int Amount)
    {
        this._itemId = data.ID;
        this._itemName = data.Menu;
        this._sprite = data.Icon;
        this._ItemCount = Amount;
        this._showQuantity = data.ShowQuantity;
        imageComponent.sprite = _sprite;
        textMeshProUGUIcomponent.text = _itemName;
        gameObject.name = _itemName;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Same steps as the database overload, for callers that build the values themselves.
    /// </summary>
    public void Initialize(string Id, string MenuName, int Amount, Sprite Icon, bool showQuantity)
    {
        this._itemId = Id;
        this._itemName = MenuName;
        this._sprite = Icon;
        this._ItemCount = Amount;
        this._showQuantity = showQuantity;
        imageComponent.sprite = _sprite;
        textMeshProUGUIcomponent.text = _itemName;
        gameObject.name = _itemName;
        gameObject.SetActive(true);
    }
}
