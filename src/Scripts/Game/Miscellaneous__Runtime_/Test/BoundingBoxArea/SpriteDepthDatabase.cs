using UnityEngine;
using NoxLibrary;
using LazyMagic;

/// <summary>
/// A database that contains an array of z points for the scaling
/// </summary>
[CreateAssetMenu(fileName = "Sprite Depth Database", menuName = "Database/Sprite Depth Database")]
public class SpriteDepthDatabase : SingletonSO<SpriteDepthDatabase>
{
  /// <summary>
  /// Unknown group names fall back to DefaultDataGroup. Requires a loaded Instance.
  /// </summary>
  public static ZPointDataGroup GetDataGroup(string groupName)
    => Instance.DataGroups.TryGetValue(groupName, out var value) ? value : Instance.DefaultDataGroup;

  /// <summary>
  /// The default group will scale like how it is now with no deltaZPerX
  /// </summary>
  [SerializeField] private ZPointDataGroup DefaultDataGroup = new()
  {
    Nearest = new() { zPoint = 0, scale = 1 },
    Farthest = new() { zPoint = -1, scale = 1 }
  };

  /// <summary>
  /// Each groups of am array of farthest and nearest z datas will evaluate them to make custom scaling
  /// </summary>
  [SerializeField] private SerializableDictionary<string, ZPointDataGroup> DataGroups = new SerializableDictionary<string, ZPointDataGroup>();
}
