/*
 * Singleton entry point for the inventory. Ownership checks read the current game save, and
 * UpdateUI asks the inventory panel script to rebuild before raising OnInventoryChanged. IsReady
 * becomes true once Start has run.
 */
using UnityEngine;
using UnityEngine.Events;

public class InventorySystem : SingletonMB<InventorySystem>
{
	public UnityEvent OnInventoryChanged;

	protected bool isReady = false;

	[SerializeField]
	private ProtottypeItemUI UI;

	public static bool InventoryUpdating = false;

	public bool IsReady => isReady;

	protected void Start()
	{
		isReady = true;
	}

	public static void InitializeFromGameSave()
	{
		UpdateUI();
	}

	public static void AddItem(Item item, bool updateUI = true)
	{
	}

	public static bool ContainsItem(string id)
	{
		// An item counts as held only when its owned amount is above zero.
		return GameSave.Current.GetOwnedAmount(id) > 0;
	}

	public static bool RemoveItem(string id, bool updateUI = true)
	{
		return false;
	}

	public static void UpdateUI()
	{
		InventorySystem instance = Instance;
		// Without a singleton instance nothing is refreshed and no event fires.
		if (!ReferenceEquals(instance, null))
		{
			if ((bool)SingletonMB<InventorySystemScript>.Instance)
			{
				SingletonMB<InventorySystemScript>.Instance.InitializeInventory();
			}
			instance.OnInventoryChanged?.Invoke();
		}
	}

	//==========================================================//
	//                       Inventory Items                    //
	//==========================================================//

	public class Item
	{
		//Use item id as a object identifier
		public string Id;

		//use Sprite Icon as a object Icon
		public Sprite Sprite;

		public Item(string id, Sprite sprite)
		{
			Id = id;
			Sprite = sprite;
		}
	}
}
