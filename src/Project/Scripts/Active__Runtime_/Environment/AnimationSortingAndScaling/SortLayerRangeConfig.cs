using System;

using System.Collections.Generic;
using System.Linq;
using LazyMagic.Property.Attributes;
using UnityEngine;

/// <summary>
/// Contains the information of the range of area in a map that cna be sorted and put into specific sorting layers
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObject Singleton/Sort Layer Range Configurtion")]
public class SortLayerRangeConfig : SingletonSO<SortLayerRangeConfig>
{
  public const float MAX_DIST_CONE_LENGTH = 5.0f;

  /// <summary> The List containing all of the layers and the information of the areas it exists within </summary>
  [SerializeField] private List<SortLayerRangeInfo> layerByRange;

  [SortLayerStringUnique]
  public string DefaultLayer;

  /// <summary> This the lowest / starting z-value possible of any game objects within the scene </summary>
  [Tooltip("This the lowest z-value possible of any game objects within the scene")]
  [SerializeField] private float minimumRange;

  /// <summary> This the highest / ending z-value possible of any game objects within the scene </summary>
  [Tooltip("This the highest z-value possible of any game objects within the scene")]
  [SerializeField] private float maximumRange;

  public float MaximumRange => maximumRange;

  /// <summary>
  /// Looks up the band holding maximumRange. Once OnValidate has run, this is the last entry, so
  /// range.Max equals maximumRange.
  /// </summary>
  public bool TryGetMaxRange(out FloatRange range, out int[] targetResult) => TryFindTargetRange(maximumRange, 0, out range, out targetResult);

  public bool TryFindTargetRange(float z_value, int offset, out FloatRange range, out int[] targetResult) 
  {
    // Find the target range based on the z axis position
    // get the index of the range on the objects position

    range = new FloatRange();
    targetResult = new int[0];

    // Assumes thresholds ascend, which OnValidate ensures when maximumRange > minimumRange. With
    // thresholds 0, 2.5, 5 and 7.5, a z_value of 6 gives index 2 and the band [5, 7.5).
    int index = layerByRange.FindLastIndex(layer => layer.range <= z_value);

    if (index >= 0)
    {
      // set the minimum to the positions range
      range.Min = layerByRange[index].range;

      // set the maximum to the range after our indexes range and if it doesnt any exist then
      if (index >= layerByRange.Count - 1)
        range.Max = maximumRange;
      else
        range.Max = layerByRange[index + 1].range;

      // Collects every entry whose threshold is at or below z_value, in list order. Their layer
      // IDs start at position offset in the result, and earlier slots stay 0.
      var availableLayers = layerByRange.FindAll(layer => layer.range <= z_value).ToArray();

      targetResult = new int[availableLayers.Length];
      for (int i = 0; i < availableLayers.Length - offset; i++)
        targetResult[i + offset] = SortingLayer.NameToID(availableLayers[i].targetLayer);
      return true;
    }

    return false;
  }

  public bool TryFindTargetRange(float z_value, int offset, out FloatRange range, out int layer)
  {
    range = new FloatRange();
    layer = 0;

    // Find the target range based on the z axis position
    // get the index of the range on the objects position
    int index = layerByRange.FindLastIndex(a => a.range <= z_value);

    // The offset moves the chosen entry, and this guard keeps the moved index inside the list.
    // With offset 1 it passes even when nothing matched: index -1 becomes 0.
    if (index >= 0 - offset && index + offset < layerByRange.Count)
    {
      // Default to use the layer of the z index
      index += offset;
      layer = SortingLayer.NameToID(layerByRange[index].targetLayer);

      // set the minimum to the positions range
      range.Min = layerByRange[index].range;

      // set the maximum to the range after our indexes range and if it doesnt any exist then
      if (index >= layerByRange.Count - 1) range.Max = maximumRange;
      else range.Max = layerByRange[index + 1].range;

      return true;
    }

    return false;
  }

  public float deltaZperX = .13f;

  protected void OnValidate()
  {
    if (layerByRange != null && layerByRange.Count > 0)
    {
      // Spreads the thresholds evenly and overwrites any hand-entered values. For example, min 0,
      // max 10 and 4 layers give 0, 2.5, 5 and 7.5.
      float distance = (maximumRange - minimumRange) / layerByRange.Count;
      
      for (int i = 0; i < layerByRange.Count; i++)
        layerByRange[i] = new SortLayerRangeInfo(layerByRange[i].targetLayer, minimumRange + i * distance);
    }
  }
}
