using UnityEngine;

/// <summary>
/// A placeholder for the floor restrictions
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Object Singleton/Cinematic Floor Data")]
public class CinematicFloorData : SingletonSO<CinematicFloorData>
{
}
