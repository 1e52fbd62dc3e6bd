using UnityEngine;

/// <summary>
/// The base class for a cinematic floor prop 
/// </summary>
[ExecuteInEditMode]
public class CinematicFloorProp : CinematicBehaviour
{
}
