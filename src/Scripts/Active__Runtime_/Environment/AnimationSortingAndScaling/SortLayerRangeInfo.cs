using LazyMagic;
using LazyMagic.Property.Attributes;
using NoxLibrary;
using System;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Contains a range and assigns it to a specific sorting layer you choose
/// </summary>
[Serializable]
public struct SortLayerRangeInfo
{
  #region Serialzied Settings

  [SortLayerStringUnique] public string targetLayer;

  /// <summary>
  /// A Threshold of a range on what your sprite should be sorted to
  /// </summary>
  public float range;

  #endregion

  /// <summary>
  /// range is the band's lower threshold. The band ends at the next entry's range, or at the
  /// config's maximumRange for the last entry.
  /// </summary>
  public SortLayerRangeInfo(string sortingLayer, float range)
  {
    this.targetLayer = sortingLayer;
    this.range = range;
  }
}
