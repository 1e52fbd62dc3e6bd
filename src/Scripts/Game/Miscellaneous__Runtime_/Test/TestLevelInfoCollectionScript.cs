/*
 * Holds an ordered array of level data assets and looks them up by index or by a prefixData
 * prefix. Next and previous lookups are index lookups shifted by one, so stepping past either end
 * fails rather than wrapping around.
 */
using System.Linq;
using LazyMagic;
using UnityEngine;

/// <summary>
/// Provides read-only information on level info data, so that it could be permutated to different game modes
/// </summary>
[CreateAssetMenu(menuName = "Singleton SO/(Test) Level Info Collection")]
public class TestLevelInfoCollectionScript : SingletonSO<LevelInfoCollectionScript>
{
  [SerializeField] private NightInfoDataScript[] Levels;

  public bool TryGetLevel(int currentLevelIndex, out NightInfoDataScript levelData)
  {
    var hasNextLevel = false;
    // A null or empty array, or an index outside 0 to Length-1, gives false and null.
    var hasLevel = Levels != null && Levels.Length > 0 && currentLevelIndex >= 0 && currentLevelIndex < Levels.Length;
    if (hasLevel)
    {
      levelData = Levels.ElementAt(currentLevelIndex);
      // Uses Unity's object-to-bool conversion, so a missing or destroyed entry at a valid index
      // still returns false.
      hasNextLevel = levelData;
    }
    else
      levelData = null;
    return hasNextLevel;
  }

  public bool TryGetLevel(string levelPrefix, out int levelIndex, out NightInfoDataScript levelData)
  {
    var foundLevel = false;
    if (Levels != null && Levels.Length > 0)
    {
      // The first level whose prefixData starts with levelPrefix wins. An empty prefix matches the
      // first level.
      var collection = Levels.Where(q => q.prefixData.StartsWith(levelPrefix)).ToArray();
      if (collection != null && collection.Length > 0)
      {
        levelIndex = -1;
        // Finds the array position of that first match. If the same asset appears twice, the later
        // position is kept.
        for (int i = 0; i < Levels.Length; i++)
          if (Levels[i] == collection[0])
            levelIndex = i;

        levelData = collection[0];

        foundLevel = levelIndex >= 0 && levelData != null;
      }
      else
      {
        levelIndex = -1;
        levelData = null;
      }
    }
    else
    {
      levelIndex = -1;
      levelData = null;
    }
    return foundLevel;
  }

  public bool TryGetLevelIndex(string levelPrefix, out int levelIndex)
  {
    var foundLevel = false;
    if (Levels != null && Levels.Length > 0)
    {
      var collection = Levels.Where(q => q.prefixData.StartsWith(levelPrefix)).ToArray();
      if (collection != null && collection.Length > 0)
      {
        levelIndex = -1;
        for (int i = 0; i < Levels.Length; i++)
          if (Levels[i] == collection[0])
            levelIndex = i;
        
        foundLevel = levelIndex >= 0;
      }
      else
        levelIndex = -1;
    }
    else
    {
      levelIndex = -1;
    }
    return foundLevel;
  }
  
  /// <summary>
  /// With 3 levels and an index of 2, this asks for index 3 and returns false with null.
  /// </summary>
  public bool TryGetNextLevel(int currentLevelIndex, out NightInfoDataScript levelData) =>
    TryGetLevel(currentLevelIndex + 1, out levelData);

  public bool TryGetPreviousLevel(int currentLevelIndex, out NightInfoDataScript levelData) =>
    TryGetLevel(currentLevelIndex - 1, out levelData);
}
