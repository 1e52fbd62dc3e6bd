/*
 * Singleton asset holding two tunable audio multipliers, one for distance and one for adjacency.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Object Singleton/Directional Audio Settings")]
public class DirectionalAudioSettings : SingletonSO<DirectionalAudioSettings>
{
    public float distanceMultiplier = 1.0f;
    public float adjacentMultiplier = 4.0f;
}
