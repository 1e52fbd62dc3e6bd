/*
 * Looks up an achievement by name in the database singleton and advances it through
 * AchievementManager, or logs when the name is unknown.
 */
using UnityEngine;

public class AchievementHook : MonoBehaviour
{
    public static void SetAchievementAcquired(string achievementName, int amount = 1)
    {
        if (SingletonSO<AchievementDatabaseScript>.Instance.TryGetAchievement(achievementName, out var achievement))
            SetAchievementAcquired(achievement, amount);
        else
            Debug.Log($"[AchievementHook] Cannot Find Achievement: {achievementName}");
    }

    public static void SetAchievementAcquired(AchievementDataScript dat, int amount)
    {
        // Unlocked achievements are skipped, so their counts stop growing.
        if (!AchievementManager.HasAchievement(dat))
        {
            AchievementManager.UpdateAchievement(dat, amount);
        }
        else
        {
            Debug.Log($"[AchievementHook] {dat.title} already unlocked!");
        }
    }
}
