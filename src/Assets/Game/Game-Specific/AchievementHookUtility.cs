/*
 * Lets inspector events advance the achievement named in _achievementTitle by an amount.
 */
using UnityEngine;

public class AchievementHookUtility : MonoBehaviour
{
    [SerializeField]
    private string _achievementTitle;

    public void UpdateAchievement(int amount)
    {
        AchievementHook.SetAchievementAcquired(_achievementTitle, amount);
    }
}
