/*
 * Holds the list of alternative music tracks as a singleton asset and finds one by title, ignoring
 * case.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Alternative Music Database", menuName = "Scriptable Object Singleton/Alternative Music Database")]
public class AlternativeMusicDatabaseScript : SingletonSO<AlternativeMusicDatabaseScript>
{
    [SerializeField] AlternativeMusicData[] AlternativeMusic;

	public bool TryGetAlternativeMusicData(string alternativeMusicName, out AlternativeMusicData data)
    {
        data = null;
        if (AlternativeMusic != null && AlternativeMusic.Length > 0)
			data = AlternativeMusic.Where(x => x.title.Equals(alternativeMusicName,System.StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
        return (data != null);
    }

    public List<AlternativeMusicData> GetMusicData()
    {
        // Returns a new list on each call, so callers can change it without touching the asset's
        // array.
        return AlternativeMusic.ToList();
    }
}

[System.Serializable]
public class AlternativeMusicData
{
	[SerializeField] Sprite m_icon;
	[SerializeField] string m_title;
	[SerializeField] string m_saveIdentifier;
	[SerializeField] string m_inGameText;

	public Sprite icon { get { return m_icon; } }
	public string title { get { return m_title; } }
	public string saveIdentifier { get { return m_saveIdentifier; } }
	public string inGameText { get { return m_inGameText; } }
}
