/*
 * Serializable entry that pairs an NPC name with a useDefault flag and a patrol path.
 */
using System;
using ZALRIVAN;
using NoxLibrary;
using UnityEngine;

[Serializable]
public struct PatrolPathNPCInformation
{
  public string nPCName;
  public bool useDefault;

  public PatrolPath patrolPaths;

  private bool NotDefault => !useDefault;
}
