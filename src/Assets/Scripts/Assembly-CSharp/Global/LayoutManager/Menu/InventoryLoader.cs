/*
 * While enabled, keeps one instance of the "Inventory" prefab from the prefab collection under
 * this object. The async lookup replaces any earlier instance when it finishes, and disabling
 * destroys it.
 */
using UnityEngine;

public class InventoryLoader : SingletonMB<InventoryLoader>
{
	[SerializeField]
	private string DebugInventory;

	[SerializeField]
	private string m_DebugRoom;

	[SerializeField]
	private string PrefabCollectionPrefix;

	private GameObject LoadedInventory;

	public static string Location
	{
		get
		{
			// Falls back to the inspector-set debug room when no location manager exists.
			if (!SingletonMB<LocationManager>.Instance)
			{
				return SingletonMB<InventoryLoader>.Instance.m_DebugRoom;
			}
			return SingletonMB<LocationManager>.Instance.CurrentRoomName;
		}
	}

	private void ClearInventory()
	{
		if ((bool)LoadedInventory)
		{
			Object.Destroy(LoadedInventory);
		}
	}

	private async void LoadInventory()
	{
		string newPrefabCollection = $"Inventory";
		GameObject gameObject = await SingletonSO<PrefabCollectionScript>.Instance.TryGetPrefabAsync(newPrefabCollection);
		if ((bool)gameObject)
		{
			// The old instance is cleared only after a prefab is found, so a failed lookup leaves
			// it in place.
			ClearInventory();
			LoadedInventory = Object.Instantiate(gameObject, transform.position, Quaternion.identity, transform);
		}
		else
		{
			Log.Error("Unable to find the prefab");
		}
	}

	private void OnEnable()
	{
		LoadInventory();
	}

	private void OnDisable()
	{
		ClearInventory();
	}
}
