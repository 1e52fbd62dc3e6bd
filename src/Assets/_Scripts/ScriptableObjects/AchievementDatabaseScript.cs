/*
 * Singleton asset listing every achievement asset. It resolves an achievement by title, ignoring
 * case, or by array position, and maps achievements back to their index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement Database", menuName = "Scriptable Object Singleton/Achievement Database")]
public class AchievementDatabaseScript : SingletonSO<AchievementDatabaseScript>
{
	[SerializeField]
	public AchievementDataScript[] Achievements;

	/// <summary>
	/// The assignment result is converted through UnityEngine.Object's bool operator, so the method
	/// returns true only when a non-null achievement was found.
	/// </summary>
	public bool TryGetAchievement(string achievementName, out AchievementDataScript dat) => dat = GetAchievement(achievementName);

	public AchievementDataScript GetAchievement(string achievementName)
	{
		if (Achievements != null && Achievements.Length > 0)
		{
			// SingleOrDefault throws if two titles match ignoring case, so titles must be unique.
			// No match gives null.
			return Achievements.Where(achv => achv.title.Equals(achievementName, StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
		}

		return null;
	}

	public AchievementDataScript GetAchievement(int index)
	{
		// An out-of-range index returns null instead of throwing.
		if (index >= 0 && index < Achievements.Length)
		{
			return Achievements[index];
		}
		return null;
	}

	public IEnumerable<string> GetAchievementsName => Achievements?.Select(item => item.title) ?? new string[0];

	/// <summary>
	/// Returns -1 when the array is null or the achievement is not in it.
	/// </summary>
	public int IndexOf(AchievementDataScript dat) => Achievements?.ToList()?.IndexOf(dat) ?? -1;

	/// <summary>
	/// Unlike GetAchievement(int), ElementAt throws for an out-of-range index.
	/// </summary>
	public AchievementDataScript ElementAt(int index) => Achievements?.ToList()?.ElementAt(index) ?? null;
}
