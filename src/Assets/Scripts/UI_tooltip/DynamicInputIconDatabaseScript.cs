/*
 * Singleton database that maps an input control scheme to a TextMeshPro sprite asset and to a list
 * of icons keyed by ID. GetIcon normalizes the requested ID, then dispatches on the scheme
 * constant to a per-scheme lookup that matches IDs case-insensitively and returns the first hit.
 * Unknown schemes and unmatched IDs both yield null.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

[CreateAssetMenu(menuName = "Singleton Scriptable Object/Input Icon Database")]
public class DynamicInputIconDatabaseScript : SingletonSO<DynamicInputIconDatabaseScript>
{
    #region Variables

    /// <summary>
    /// One sprite asset per control scheme, selected by GetSpriteAsset.
    /// </summary>
    [SerializeField] private TMP_SpriteAsset spriteAssetDualshock;
    [SerializeField] private TMP_SpriteAsset spriteAssetDualsense;
    [SerializeField] private TMP_SpriteAsset spriteAssetKeyboard;
    [SerializeField] private TMP_SpriteAsset spriteAssetGamepad;
    [SerializeField] private TMP_SpriteAsset spriteAssetSwitch;
    [SerializeField] private TMP_SpriteAsset spriteAssetAtari;

    /// <summary>
    /// Icon lists searched by the matching Get...Icon method; the public properties hand out these
    /// same arrays, not copies.
    /// </summary>
    [SerializeField] private IconData[] DualshockIcons;
	[SerializeField] private IconData[] DualsenseIcons;
	[SerializeField] private IconData[] KeyboardIcons;
	[SerializeField] private IconData[] GamepadIcons;
    [SerializeField] private IconData[] SwitchIcons;
    [SerializeField] private IconData[] AtariIcons;
	
    public IconData[] GetDualsenseIcons => DualsenseIcons;
	public IconData[] GetDualshockIcons => DualshockIcons;
	public IconData[] GetKeyboardIcons => KeyboardIcons;
	public IconData[] GetGamepadIcons => GamepadIcons;
    public IconData[] GetSwitchIcons => SwitchIcons;
    public IconData[] GetAtariIcons => AtariIcons;
    #endregion

    /// <summary>
    /// Matches scheme against the Constants control scheme names; any other string returns null.
    /// </summary>
    public TMP_SpriteAsset GetSpriteAsset(string scheme) {
        switch (scheme) {
            case Constants.KEYBOARD_CONTROL_SCHEME: return spriteAssetKeyboard;
            case Constants.DUALSENSE_CONTROL_SCHEME: return spriteAssetDualsense;
            case Constants.DUALSHOCK_CONTROL_SCHEME: return spriteAssetDualshock;
            case Constants.GAMEPAD_CONTROL_SCHEME: return spriteAssetGamepad;
            case Constants.SWITCH_CONTROL_SCHEME: return spriteAssetSwitch;
            case Constants.ATARI_CONTROL_SCHEME: return spriteAssetAtari;
        }
        return null;
    }

    public IconData GetIcon(string scheme, string id)
    {
        // IDs containing any Cyrillic letter are passed through the helper before matching against
        // the stored IDs.
        if (Regex.IsMatch(id, @"\p{IsCyrillic}"))
        {
            id = ZALRIVAN.UniqueCharactersHelper.FromCyrillicToEnglish(id);
        }

        switch(scheme)
        {
            case Constants.KEYBOARD_CONTROL_SCHEME: 
                // Keeps only the first character when the second is a space, so "W key" is looked
                // up as "W".
                if(id.Length > 1 && id[1] == ' ') id = id[0].ToString();
				return GetKeyboardIcon(id);

			case Constants.DUALSENSE_CONTROL_SCHEME: return GetDualsenseIcon(id);
			case Constants.DUALSHOCK_CONTROL_SCHEME: return GetDualshockIcon(id);
			case Constants.GAMEPAD_CONTROL_SCHEME: return GetGamepadIcon(id);
            case Constants.SWITCH_CONTROL_SCHEME: return GetSwitchIcon(id);
            case Constants.ATARI_CONTROL_SCHEME: return GetAtariIcon(id);
        }
        return null;
    }

    public IconData GetKeyboardIcon(string id)
    {
        // Compares both sides lowercased and takes the first matching entry, or null; an entry
        // whose ID is null would throw here.
        var query = KeyboardIcons.Where(set => set.ID.ToLower() == id.ToLower()).FirstOrDefault();

        if (query != null)
        {
            return query;
        }

        return null;
    }

    public IconData GetDualsenseIcon(string id)
    {
        // Same case-insensitive first-match lookup as the keyboard icons, run over the dualsense
        // list.
        var query = DualsenseIcons.Where(set => set.ID.ToLower() == id.ToLower()).FirstOrDefault();

        if (query != null)
        {
            return query;
        }

        return null;
    }

	public IconData GetDualshockIcon(string id)
	{
		var query = DualshockIcons.Where(set => set.ID.ToLower() == id.ToLower()).FirstOrDefault();

		if (query != null)
		{
			return query;
		}

		return null;
	}

	public IconData GetGamepadIcon(string id)
    {
        var query = GamepadIcons.Where(set => set.ID.ToLower() == id.ToLower()).FirstOrDefault();

        if (query != null)
        {
            return query;
        }

        return null;
    }

    public IconData GetSwitchIcon(string id)
    {
        var query = SwitchIcons.Where(set => set.ID.ToLower() == id.ToLower()).FirstOrDefault();

        if (query != null)
        {
            return query;
        }

        return null;
    }

    public IconData GetAtariIcon(string id)
    {
        var query = AtariIcons.Where(set => set.ID.ToLower() == id.ToLower()).FirstOrDefault();

        if (query != null)
        {
            return query;
        }

        return null;
    }

    /// <summary>
    /// Serializable entry pairing an ID string with a sprite; the sprite stays private and is
    /// reached through the accessors.
    /// </summary>
    [System.Serializable]
    public class IconData
    {
        public string ID = string.Empty;
        [SerializeField] private Sprite Sprite;

        public string GetName()
        {
            // Reads the sprite's name, so an entry without an assigned sprite throws here.
            return Sprite.name;
        }

        public Sprite GetSprite()
        {
            return Sprite;
        }

        public void SetSprite(Sprite sprite)
        {
            // Replaces the entry's sprite in place; since entries live in the asset's arrays,
            // later lookups return the new sprite.
            Sprite = sprite;
        }
    }
}
