/*
 * Scriptable-object table of per-item display data keyed by string ID: icon, menu, description,
 * type and inventory flags. Each TryGet method scans SpriteDatabase for the entry whose ID equals
 * the key and reports whether a usable value was found.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Singleton Scriptable Object/Item Icon Database")]
public class ItemIconDatabase : SingletonSO<ItemIconDatabase>
{
	[SerializeField, HideInInspector]
	private SerializableList<Sprite> IDSprite = new SerializableList<Sprite>();

	[SerializeField]
	public SerializableList<SpriteData> SpriteDatabase = new SerializableList<SpriteData>();

	public string[] GetSpriteNames
	{
		get
		{
			// A null or empty database yields an empty array rather than null.
			if (SpriteDatabase == null || SpriteDatabase.Count <= 0)
				return new string[] { };
			return SpriteDatabase.Select((SpriteData dat) => dat.ID).ToArray();
		}
	}

	public bool TryGetSprite(string key, out Sprite icon)
	{
		// SingleOrDefault throws if two entries share the key; a missing entry or missing icon
		// gives a null icon and false.
		icon = SpriteDatabase.Where((SpriteData dat) => dat.ID == key).SingleOrDefault()?.Icon;
		return icon;
	}

	public bool TryGetMenu(string key, out string menu)
	{
		menu = SpriteDatabase.Where((SpriteData dat) => dat.ID == key).SingleOrDefault()?.Menu ?? string.Empty;
		// An entry with an empty or null menu is reported as not found, the same as a missing key.
		return menu != string.Empty;
	}

	public bool TryGetDescription(string key, out string Description)
	{
		Description = SpriteDatabase.Where((SpriteData dat) => dat.ID == key).SingleOrDefault()?.Description ?? string.Empty;
		return Description != string.Empty;
	}

	public bool TryGetUsability(string key, out bool Usability)
	{
		// The return value is the flag itself, so a found but unusable item also returns false.
		bool Usability2 = SpriteDatabase.Where((SpriteData data) => data.ID == key).SingleOrDefault()?.InInventoryUsable ?? false;
		Usability = Usability2;
		return Usability2;
	}

	public bool TryGetSpriteData(string key, out SpriteData Data)
	{
		// Unlike the other lookups, this returns the first match and does not throw on duplicate
		// IDs.
		foreach (var item in SpriteDatabase)
		{
			if (item.ID == key)
			{
				Data = item;
				return true;
			}
		}
		Data = null;
		return false;
	}

	[System.Serializable]
	public class SpriteData
	{
		public string ID;

		[FormerlySerializedAs("Value")]
		public Sprite Icon;

		public string Menu;

		[TextArea]
		public string Description;

		public ItemType ItemType;

		public ItemMenuType ItemMenuType;

		public bool InInventoryUsable;

		public bool IgnoreFromInventory;

		public bool IgnoreFromInventorySlider;

		public bool ShowQuantity;

		public bool shouldNotShowCheckItemPopup;

		public bool ShowInteractKeybindInInventory;

		public bool IgnoreInExtrasMenu;
	}
}
