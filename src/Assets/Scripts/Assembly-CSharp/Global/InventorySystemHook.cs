/*
 * Removes inventory items whose key is derived from an object's scene.
 */
using UnityEngine;
using UnityEngine.Events;

public class InventorySystemHook : MonoBehaviour
{
	public string Identifier;
	public bool Add_DoReward;
	public bool Remove_DoReward;

	public string SpriteID;
	private string[] DropdownValuesSpriteID 
	{ 
		get 
		{ 
			if(SingletonSO<ItemIconDatabase>.Instance != null) 
				return SingletonSO<ItemIconDatabase>.Instance.GetSpriteNames; 
			return new string[] { "NULL" };
		}
	}

	public void RemoveItem(GameObject objectIdentifier)
	{
		// The key joins the first two underscore-separated parts of the scene name with the object
		// name: scene "A_B_C" with object "Lamp" gives "A_B/Lamp".
		var splitsceneName = objectIdentifier.scene.name.Split('_');
		InventorySystem.RemoveItem(splitsceneName[0] + "_" + splitsceneName[1] + "/" + objectIdentifier.name);
	}
}
