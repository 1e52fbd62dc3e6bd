using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

// Achievements: progress counted toward a goal and kept in the global save, a popup for each one unlocked, the one
// for unlocking all the others; Steam is never logged in, so nothing reaches it.
public class AchievementTests : GameTest
{
    readonly List<string> popups = new List<string>();
    TMP_Text title;

    static AchievementDataScript Achievement(string name, int goal)
    {
        var achievement = ScriptableObject.CreateInstance<AchievementDataScript>();
        Set(achievement, "m_title", name);
        Set(achievement, "m_goalAmount", goal);
        return achievement;
    }

    public AchievementTests()
    {
        var database = ScriptableObject.CreateInstance<AchievementDatabaseScript>();
        database.Achievements = new[] { Achievement("Completionist", 1), Achievement("Baby", 3), Achievement("Social Butterfly", 1) };

        var go = new GameObject("AchievementManager");
        go.SetActive(false);
        var manager = go.AddComponent<AchievementManager>();
        RectTransform Rect(string name)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(go.transform);
            return rect;
        }
        var window = Rect("Popup");
        new GameObject("Icon").AddComponent<UnityEngine.UI.Image>().transform.SetParent(window);
        title = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        title.transform.SetParent(window);
        Set(manager, "PopupWindow", window);
        Set(manager, "PopupOutsidePoint", Rect("Outside"));
        Set(manager, "PopupInsidePoint", Rect("Inside"));
        var audio = go.AddComponent<MixedAudioPlayer>();
        audio.mixedAudio = new MixedAudioClip();
        Set(manager, "PopupAudio", audio);
        go.SetActive(true);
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
        AchievementHook.SetAchievementAcquired("Baby");
        AchievementHook.SetAchievementAcquired("Baby");
        Host.Frames(20, 0.25f);
        Assert.False(AchievementManager.HasAchievement("Baby"));
        Assert.Empty(popups);

        AchievementHook.SetAchievementAcquired("baby");
        Host.Frames(20, 0.25f);
        Assert.True(AchievementManager.HasAchievement("Baby"));
        Assert.Equal(new[] { "Baby" }, popups);
        Assert.Equal("Baby", title.text);

        AchievementHook.SetAchievementAcquired("Baby");
        Assert.Equal(3, GlobalSave.Current.GetAchievementData("FNAF/Achievement/Baby"));
        string saved = File.ReadAllText(Path.Combine(DataPath, "GlobalSave.json"));
        Assert.Contains("FNAF/Achievement/Baby", saved);
    }

    [Fact]
    public void UnlockingAllTheOthersUnlocksTheLastOneAndTheConsoleClearsThem()
    {
        AchievementHook.SetAchievementAcquired("Baby", 3);
        AchievementHook.SetAchievementAcquired("Social Butterfly");
        Host.Frames(40, 0.25f);

        Assert.Equal(new[] { "Baby", "Social Butterfly", "Completionist" }, popups);
        Assert.Equal(3, AchievementManager.AchievementMetCount);

        Assert.True(NoxConsole.Execute("achievements clear"));
        Assert.Equal(0, AchievementManager.AchievementMetCount);
    }
}
