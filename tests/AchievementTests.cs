/*
 * Checks achievement progress, unlocking and popups by calling AchievementHook and then stepping
 * frames through Host so the popup and the global save can react. The constructor builds the
 * popup, keeps its title text and sends each unlocked name into a list. Dispose unhooks that
 * callback before the base teardown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// Achievements: progress counted toward a goal and kept in the global save, a popup for each one unlocked, the one
// for unlocking all the others; Steam is never logged in, so nothing reaches it.
public class AchievementTests : GameTest
{
    readonly List<string> popups = new List<string>();
    TMP_Text title;

    public AchievementTests()
    {
        title = AchievementPopup(null).transform.Find("Popup/Title").GetComponent<TMP_Text>();
        AchievementManager.OnAchievementUnlocked = popups.Add;
    }

    public override void Dispose()
    {
        AchievementManager.OnAchievementUnlocked = null;
        base.Dispose();
    }

    [Fact]
    public void ACountedAchievementUnlocksAtItsGoalWithAPopupAndIsKept()
    {
        // 18 plus the next single step leaves Baby at 19, one short of the 20 read back below, so
        // it stays locked.
        AchievementHook.SetAchievementAcquired("Baby", 18);
        AchievementHook.SetAchievementAcquired("Baby");
        Host.Frames(20, 0.25f);
        Assert.False(AchievementManager.HasAchievement("Baby"));
        Assert.Empty(popups);

        // The lower-case name counts toward the same achievement, so names match regardless of
        // case.
        AchievementHook.SetAchievementAcquired("baby");
        Host.Frames(20, 0.25f);
        Assert.True(AchievementManager.HasAchievement("Baby"));
        Assert.Equal(new[] { "Baby" }, popups);
        Assert.Equal("Baby", title.text);

        // A step past the goal leaves the stored count at 20, so progress never climbs beyond it.
        AchievementHook.SetAchievementAcquired("Baby");
        Assert.Equal(20, GlobalSave.Current.GetAchievementData("FNAF/Achievement/Baby"));
        string saved = File.ReadAllText(Path.Combine(DataPath, "GlobalSave.json"));
        Assert.Contains("FNAF/Achievement/Baby", saved);
    }

    [Fact]
    public void UnlockingAllTheOthersUnlocksTheLastOneAndTheConsoleClearsThem()
    {
        var achievements = AchievementDatabaseScript.Instance.Achievements;
        // The database's first entry is skipped. The popups then end with Platinum, so that entry
        // unlocks on its own once all the rest have.
        foreach (var achievement in achievements.Skip(1))
            AchievementHook.SetAchievementAcquired(achievement.title, achievement.GoalAmount);
        Host.Frames(500, 0.25f);

        Assert.Equal(achievements.Skip(1).Select(a => a.title).Append("Platinum"), popups);
        Assert.Equal(achievements.Length, AchievementManager.AchievementMetCount);

        Assert.True(NoxConsole.Execute("achievements clear"));
        Assert.Equal(0, AchievementManager.AchievementMetCount);
    }
}
