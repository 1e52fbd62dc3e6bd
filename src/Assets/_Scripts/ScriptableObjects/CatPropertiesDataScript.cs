using UnityEngine;

[CreateAssetMenu(fileName = "CatPropertiesData", menuName = "Scriptable Object Singleton/Cat Properties")]
public class CatPropertiesDataScript : SingletonSO<CatPropertiesDataScript>
{
	/// <summary>
	/// Ignores distance when calculating the chance of cats appearing in the level.
	/// </summary>
	public static bool IgnoreDistance => Instance.ignoreDistance;
	/// <summary>
	/// The chance of cats appearing in the level.
	/// </summary>
	public static float CatSpawnChance => Instance.catSpawnChance;

	[SerializeField] private bool ignoreDistance;
	/// <summary>
	/// Stored on a 0–100 scale, not 0–1.
	/// </summary>
	[SerializeField, Range(0f, 100f)] private float catSpawnChance;
}
