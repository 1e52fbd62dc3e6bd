using System;
using LazyMagic;
using UnityEngine;
using UnityEngine.Serialization;

#region Attributes
using LazyMagic.Property.Attributes;
#if UNITY_EDITOR
using UnityEditor;
#endif
#endregion

/// <summary>
/// Provides read-only information on each level, so gameplay implementation is customizable per level
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/NPC Information Data", fileName = "NpcInfoData")]
public class NpcInfoDataScript : ScriptableObject
{
  #region Serialzied Settings
  public struct PrefixDataInfo
  {
    public string LocationShort;
    public string Location;
    public string Time;

    public PrefixDataInfo(string dat)
    {
      string[] t = dat.Split('_', StringSplitOptions.None);
      if (t != null && t.Length > 1)
      {
        LocationShort = t[0];
        Location = ZALRIVAN.LocationConstants.ShortStringToComplete(LocationShort);
        Time = t[1];

        string AM_PM = Time[^1].ToString();
        Time = Time.Replace(AM_PM, " " + AM_PM);
      }
      else
      {
        LocationShort = "Null";
        Location = "Null";
        Time = "Null";
      }
    }
  }

  /// <summary>
  /// Let's you choose whether or not the ai will be disabled within the level 
  /// </summary>
  [FormerlySerializedAs("hasDisabledAI")]
  public bool HasDisabledNpc;

  [FormerlySerializedAs("configuredAIPatrolPaths")]
  public SerializableList<PatrolPathNPCInformation> ConfiguredNPCPaths;

  public string prefixData = string.Empty;
  #endregion

  public string GetLocationShort() => new PrefixDataInfo(prefixData).LocationShort;
  public string GetLocation() => new PrefixDataInfo(prefixData).Location;
  public string GetTime() => new PrefixDataInfo(prefixData).Time;
}
