using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NameColor Database", menuName = "Scriptable Object Singleton/NameColor Database")]
public class NameColorDataScript : SingletonSO<NameColorDataScript>
{
    [System.Serializable]
    private struct NameColor
    {
        public string m_Name;
        public Color m_Color;
    }
    [SerializeField] private Color defaultColor;
    [SerializeField] private NameColor[] nameColors;
    private Dictionary<string, Color> nameColorsDictionary;

    private bool TryGenerateDictionary()
    {
        // Rebuilds only when missing or when the entry count differs, so renaming or recolouring
        // an entry without changing the count keeps the old mapping.
        if(nameColorsDictionary != null && nameColorsDictionary.Count == nameColors.Length) { return false; }
        GenerateDictionary();
        return true;
    }

    private void GenerateDictionary()
    {
        Dictionary<string, Color> dict = new Dictionary<string, Color>(nameColors.Length);
        foreach (NameColor nameColor in nameColors)
        {
            // Dictionary.Add throws on a duplicate or null name; lookups are case-sensitive.
            dict.Add(nameColor.m_Name, nameColor.m_Color);
        }
        nameColorsDictionary = dict;
    }

    /// <summary>
    /// Get NameColor Data from string if found. Returns the name's assigned color if found, and defaultColor if provided name is not in database.
    /// </summary>
    /// <param name="name">The name to search for in database</param>
    /// <param name="value">String containing the hex code of the found color</param>
    /// <returns>True if provided name is found in database, False if not found</returns>
    public bool TryGetHexColor(string name, out string value)
    {
        TryGenerateDictionary();
        if (nameColorsDictionary.TryGetValue(name, out Color nameColor))
        {
            // ToHtmlStringRGBA gives eight hex digits with no leading '#'.
            value = ColorUtility.ToHtmlStringRGBA(nameColor);
            return true;
        }

        // A miss still fills value, with the default colour.
        value = ColorUtility.ToHtmlStringRGBA(defaultColor);
        return false;        
    }
}
