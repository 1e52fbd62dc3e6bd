/*
 * Singleton asset that lists the requirement strings for noise makers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LazyMagic;

[CreateAssetMenu(fileName = "Noise Maker Requirements", menuName = "Scriptable Object Singleton/Noise Maker Requirement")]
public class NoiseMakerRequirementsDataScript : SingletonSO<NoiseMakerRequirementsDataScript>
{
  [SerializeField] private List<string> NoiseMakerRequirements;

  /// <summary>
  /// Copies the list into a new set, which drops duplicates. For example, ["a","a"] gives {a} and
  /// true, while an empty list gives an empty set and false.
  /// </summary>
  public bool TryGetRequirements(out HashSet<string> requirements) 
    => (requirements = new HashSet<string>(NoiseMakerRequirements.ToArray())) != null && requirements.Count > 0;
}
