using System;
using LazyMagic;

using UnityEngine;
using UnityEngine.Serialization;

#region Attributes
using LazyMagic.Property.Attributes;
using NoxLibrary;

#if UNITY_EDITOR
using UnityEditor;
#endif
#endregion

/// <summary>
/// Provides read-only information on each level, so gameplay implementation is customizable per level
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/Night Information Data", fileName = "NightInfoData")]
public class NightInfoDataScript : ScriptableObject
{
  public struct PrefixDataInfo
  {
    public string LocationShort;
    public string Location;
    public string Time;

    public PrefixDataInfo(string dat)
    {
      string[] t = dat.Split('_', StringSplitOptions.None);
      if (t.Length > 1)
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

  #region Serialzied Settings
  public PlayerSettings playerSettings;

  // Animatronic
  public float aiLightoffChance = 0.0f;

  public HUDState HudState;
  [Serializable]
  public struct HUDState
  {
    public bool Items;
    public bool Objectives;
    public bool Noise;
    public bool Battery;
  }

  public string transitionScene;
  public string mainScene;
  public string navMeshScene;
  public bool overridePathfinding;
  public MapPathfinderDataScript pathfinderDataOverride;

  public bool hasIntroCinematics;
  public string introCinematics;
  public string playerStartRoomName;

  public string worldMapExitScene;

  /// <summary>
  /// Let's you choose whether or not the ai will be disabled within the level 
  /// </summary>
  [FormerlySerializedAs("hasDisabledAI")]
  public bool HasDisabledBonnie;

  public bool HasDisabledChica = true;

  public bool HasDisabledPurple = true;

  [FormerlySerializedAs("configuredAIPatrolPaths")] public SerializableList<PatrolPathNightInformation> ConfiguredBonniePatrolPaths;
  public SerializableList<PatrolPathNightInformation> ConfiguredChicaPatrolPaths;
  public SerializableList<PatrolPathNightInformation> ConfiguredPurplePatrolPaths;

  public ConfigId[] spawnConfigNames;
  public GameObject[] modulesToBeLoaded;
  public ConfigId[] animatronicAllowed;

  public GameObject mapToLoad;
  
  [SerializeField] public SettingFlag worldMapSelectable = true;

  public string prefixData = string.Empty;
  #endregion
  

  public string GetLocationShort() => new PrefixDataInfo(this.prefixData).LocationShort;
  public string GetLocation() => new PrefixDataInfo(this.prefixData).Location;
  public string GetTime() => new PrefixDataInfo(this.prefixData).Time;
}
