/*
 * Singleton asset keeping the ordered list of level prefixes, where a level's position in that
 * list is its index. Lookups go between prefix, index and NightInfoDataScript, and the data object
 * itself is loaded from Resources at Night Info Data/<prefix>_Settings. The next and previous
 * helpers step the index by one and reuse the index lookup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Singleton SO/Level Info Collection")]
public class LevelInfoCollectionScript : SingletonSO<LevelInfoCollectionScript>
{
    private const string DIRECTORY_PREFIX = "Night Info Data/";
    private const string NIGHTINFODATA_SUFFIX = "_Settings";

    [SerializeField] private List<string> levelPrefixList = new List<string>();

    /// <summary>
    /// Returns a copy, so callers can't change the stored order.
    /// </summary>
    public List<string> GetPrefixList => new List<string>(levelPrefixList);

    public List<string> PrefixList() => GetPrefixList;

    public bool TryGetLevelIndex(NightInfoDataScript level, out int levelIndex)
    {
        for (int i = 0; i < levelPrefixList.Count; i++)
        {
            // Matches on the level's prefixData; the first equal prefix wins.
            if(level.prefixData == levelPrefixList[i])
            {
                levelIndex = i;
                return true;
            }
        }
        levelIndex = -1;
        return false;
    }

    public bool TryGetPrefix(int currentLevelIndex, out string currentLevelPrefix)
    {
        if(NoxLibrary.Mathn.IsIndexOf(currentLevelIndex, levelPrefixList))
        {
            currentLevelPrefix = levelPrefixList[currentLevelIndex];
            return true;
        }

        currentLevelPrefix = null;
        return false;
    }

    public bool TryGetLevel(int currentLevelIndex, out NightInfoDataScript levelData)
    {
        if(levelPrefixList != null && levelPrefixList.Count > 0 && currentLevelIndex >= 0 && currentLevelIndex < levelPrefixList.Count)
        {
            // Assigns the loaded object and converts it to bool through Unity's object test, so a
            // missing Resources asset returns false.
            return levelData = LoadNightInfoData(levelPrefixList.ElementAt(currentLevelIndex));
        }

        NightInfoDataScript temp = null;
        levelData = null;
        // A null Unity object converts to false.
        return (temp);
    }
    
    public bool TryGetLevel(string levelPrefix, out int levelIndex, out NightInfoDataScript levelData)
    {
        Log.Message("[LevelInfoCollectionScript] Trying to find " + levelPrefix);
        levelIndex = -1;
        for (int i = 0; i < levelPrefixList.Count; i++)
        {
            if(levelPrefixList[i] == levelPrefix)
            {
                levelIndex = i;
                break;
            }
        }

        // Loads by prefix even when the prefix isn't listed, so levelData can be set while the
        // result is false.
        levelData = LoadNightInfoData(levelPrefix);
        if (levelIndex == -1)
        {
            Debug.LogError("[LevelInfoCollectionScript] " + levelPrefix + " is not found in levelPrefixList!");
        }

        return levelIndex != -1 && levelData != null;
    }

    public bool TryGetNextLevel(int currentLevelIndex, out NightInfoDataScript levelData)
    {
        // On the last level this asks for an out-of-range index and returns false with null data;
        // the previous-level helper does the same from index 0.
        return TryGetLevel(currentLevelIndex + 1, out levelData);
    }

    public bool TryGetPreviousLevel(int currentLevelIndex, out NightInfoDataScript levelData)
    {
        return TryGetLevel(currentLevelIndex - 1, out levelData);
    }

    public NightInfoDataScript LoadNightInfoData(string levelPrefix)
    {
        // For prefix N1 the path is Night Info Data/N1_Settings; Resources.Load returns null if no
        // such asset exists.
        var nightInfoData = Resources.Load<NightInfoDataScript>(DIRECTORY_PREFIX + levelPrefix + NIGHTINFODATA_SUFFIX);
        if (nightInfoData != null)
        {
            NightInfoDataScript newNightInfoData = nightInfoData;
            Debug.Log("[LevelInfoCollectionScript] Loaded successfully, obj " + newNightInfoData.name);
            return newNightInfoData;
        }
        Debug.Log("[LevelInfoCollectionScript] Failed loading NightInfoDataScript object from directory: " + DIRECTORY_PREFIX + levelPrefix + NIGHTINFODATA_SUFFIX);
        return null;
    }
}
