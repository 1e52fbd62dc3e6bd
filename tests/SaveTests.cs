using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// The save system writes the game's saves as files in the data folder and reads them back.
public class SaveTests : GameTest
{
    static void LoadAll()
    {
        IEnumerator loading = GameLoader.LoadAllAsync();
        while (loading.MoveNext()) { }
        Assert.True(GameLoader.LoadingComplete);
    }

    [Fact]
    public void SlotIsSavedAndLoadedBack()
    {
        LoadAll();
        Assert.True(GameLoader.HasAllSlotsEmpty());

        GameLoader.CurrentSaveSlot = 2;
        GameLoader.GameSaves[2] = new GameSave("1.2");
        GameSave.Current.EventsCompleted.Add("Intro");
        GameLoader.SaveGame(true);
        Assert.False(GameLoader.SaveRunning);
        Assert.True(File.Exists(Path.Combine(DataPath, "GameSave_2.json")));

        GameLoader.GameSaves.Clear();
        LoadAll();
        Assert.False(GameLoader.HasAllSlotsEmpty());
        Assert.True(GameSave.Current.Successful);
        Assert.Equal("1.2", GameSave.Current.GameVersion);
        Assert.Contains("Intro", GameSave.Current.EventsCompleted);

        GameLoader.DeleteGame(2);
        Assert.Null(GameSave.Current);
        LoadAll();
        Assert.True(GameLoader.HasAllSlotsEmpty());
    }

    [Fact]
    public void PartialSaveEventReachesTheFileOnly()
    {
        LoadAll();
        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");
        GameLoader.SaveGame(true);

        GameSave.Current.EventsCompleted.Add("Unsaved");
        GameLoader.PartialSaveEvent("RecentlyLostMinigame");
        LoadAll();
        Assert.Contains("RecentlyLostMinigame", GameSave.Current.EventsCompleted);
        Assert.DoesNotContain("Unsaved", GameSave.Current.EventsCompleted);
    }

    [Fact]
    public void CopySharesNothing()
    {
        var save = new GameSave("1.0");
        save.EventsCompleted.Add("A");
        GameSave copy = save.Copy();
        copy.EventsCompleted.Add("B");
        Assert.Equal("1.0", copy.GameVersion);
        Assert.Contains("A", copy.EventsCompleted);
        Assert.DoesNotContain("B", save.EventsCompleted);
    }

    [Fact]
    public void GlobalAndSettingsSavesAreKeptPerDataFolder()
    {
        GlobalSave.Current.SetInt("MaxStarsObtained", 3);
        GlobalSave.Current.SetString("Cinematic", "PIZ_Cine1");
        GlobalSave.Current.AchievementsUnlocked.Add("Achievement/Stars");
        GlobalSave.Current.SetAchievementData("Achievement/Steps", 40);
        SettingsSave.Current.SetFloat("Audio/Master", 0.25f);
        Assert.True(GameLoader.TrySaveGlobalSave());
        Assert.True(GameLoader.TrySaveSettings());

        string other = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
        Host.SetPersistentDataPath(other);
        Assert.False(GlobalSave.Current.HasKey("MaxStarsObtained"));
        Assert.Equal(1f, SettingsSave.Current.GetFloat("Audio/Master", 1f));

        Host.SetPersistentDataPath(DataPath);
        Assert.Equal(3, GlobalSave.Current.GetInt("MaxStarsObtained"));
        Assert.Equal("PIZ_Cine1", GlobalSave.Current.GetString("Cinematic", null));
        Assert.Contains("Achievement/Stars", GlobalSave.Current.AchievementsUnlocked);
        Assert.Equal(40, GlobalSave.Current.GetAchievementData("Achievement/Steps"));
        Assert.Equal(0.25f, SettingsSave.Current.GetFloat("Audio/Master", 1f));

        GlobalSave.Current.DeleteKey("Cinematic");
        Assert.False(GlobalSave.Current.HasKey("Cinematic"));
        Directory.Delete(other, true);
    }
}
