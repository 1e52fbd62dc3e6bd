/*
 * Exercises GameLoader's slot files in the data folder, GameSaveHandler's autosaves and save
 * hand-over, save points, special save events, and SaveSlotPanel. Saves are written either by
 * GameLoader.SaveGame or by handlers over several frames. They are read back with SlotOnDisk or
 * with LoadAllAsync, whose enumerator is either drained at once or run as a coroutine. Scenes come
 * from Host.SetScenes, whose callback can add objects as a scene loads. Host frames let the
 * delayed steps finish before files are checked.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

// The game's saves: slots written to files in the data folder and read back on continue, autosave points and the
// saving indicator, and the save slot panel.
public class SaveTests : GameTest
{
    /// <summary>
    /// Drains the enumerator in one call, so all slot files are read before the test goes on.
    /// </summary>
    static void LoadAll()
    {
        IEnumerator loading = GameLoader.LoadAllAsync();
        while (loading.MoveNext()) { }
    }

    [Fact]
    public void ContinueLoadsTheSavedLevelAndHandsTheSaveToItsScene()
    {
        int consumed = 0;
        // Only the OSH_Day2 main scene gets a handler. It is built inactive so that OnSaveConsumed
        // exists before the component starts and consumes the save.
        Host.SetScenes(scene =>
        {
            if (scene.name != "OSH_Day2_MainScene") return;
            var go = new GameObject("SaveHandler");
            go.SetActive(false);
            var handler = go.AddComponent<GameSaveHandler>();
            handler.OnSaveConsumed = new UnityEvent();
            handler.OnSaveConsumed.AddListener(() => consumed++);
            go.SetActive(true);
        }, "ScreenTitle", "OSH_Day2_MainScene");

        LoadAll();
        GameLoader.CurrentSaveSlot = 1;
        GameLoader.GameSaves[1] = new GameSave("1.0");
        GameSave.Current.LevelID = 4; // the shipped level list's OSH_Day2
        GameSave.Current.EventsCompleted.Add("Intro");
        // Writes slot 1 to disk, then clears the in-memory saves so that continuing has to read
        // them back from the file.
        GameLoader.SaveGame(true);
        GameLoader.GameSaves.Clear();

        // Loading runs as a coroutine on EasySingleton while LoadGame proceeds, so the thirty
        // frames cover both the file read and the scene load.
        EasyUnityInternals.EasySingleton.GetInstance.StartCoroutine(GameLoader.LoadAllAsync());
        GameManager.LoadGame();
        Host.Frames(30, 0.1f);
        Assert.Equal("OSH_Day2_MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, consumed);
        Assert.Contains("Intro", GameSave.Current.EventsCompleted);
        // The handler consumed the save exactly once, and ConsumeGameSaveHandler is false
        // afterwards.
        Assert.False(GameSaveHandler.ConsumeGameSaveHandler);
    }

    /// <summary>
    /// Parses the slot's JSON file on each call, so it shows what is on disk rather than the
    /// in-memory save.
    /// </summary>
    GameSave SlotOnDisk(byte slot) => GameLoader.FromJson<GameSave>(File.ReadAllText(Path.Combine(DataPath, $"GameSave_{slot}.json")));

    [Fact]
    public void AutosaveWaitsForTheGameSceneAndAnEasyOnlyPointForTheDevEasyMode()
    {
        Host.SetScenes(null, "ScreenTitle", "PIZ_Night1_Office");
        SceneManager.LoadScene("ScreenTitle");
        Host.Frame(0.1f);
        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");

        // The handler and the indicator survive scene loads, so a save requested on the title
        // screen can finish in the game scene.
        var handler = new GameObject("Autosave").AddComponent<GameSaveHandler>();
        handler.OnSaveDone = new UnityEvent();
        int done = 0;
        handler.OnSaveDone.AddListener(() => done++);
        Object.DontDestroyOnLoad(handler.gameObject);
        Animator indicator = SavingIndicator();
        handler.SaveGame();
        Host.Frames(5, 0.1f);
        // While the title screen is active nothing is written, even after five frames.
        Assert.False(File.Exists(Path.Combine(DataPath, "GameSave_0.json")));

        SceneManager.LoadScene("PIZ_Night1_Office");
        Host.Frames(5, 0.1f);
        // Loading the game scene lets the waiting save finish: the file records the scene,
        // OnSaveDone fires once, and the animator has both SavingStarted and SavingCompleted set.
        Assert.Equal("PIZ_Night1_Office", SlotOnDisk(0).SceneName);
        Assert.Equal(1, done);
        Assert.True(indicator.GetBool("SavingStarted") && indicator.GetBool("SavingCompleted"));

        // With SaveOnEasyOnly set and the easy flag not yet set, SaveGame writes nothing, so Fuse
        // stays out of the file.
        handler.SaveOnEasyOnly = true;
        GameSave.Current.EventsCompleted.Add("Fuse");
        handler.SaveGame();
        Host.Frames(5, 0.1f);
        Assert.DoesNotContain("Fuse", SlotOnDisk(0).EventsCompleted);

        // Setting EasyKey to 1 in the global save lets the easy-only handler save. With a 1-second
        // delay, fifteen 0.1-second frames are enough, and done reaches 2.
        GlobalSave.Current.SetInt(GameSaveHandler.EasyKey, 1);
        handler.SaveGameDelayed(1f);
        Host.Frames(15, 0.1f);
        Assert.Contains("Fuse", SlotOnDisk(0).EventsCompleted);
        Assert.Equal(2, done);
    }

    /// <summary>
    /// The animator is assigned before the object activates, and the object is kept across scene
    /// loads. The returned animator is where the saving flags show up.
    /// </summary>
    static Animator SavingIndicator()
    {
        var go = new GameObject("SavingUI");
        go.SetActive(false);
        var animator = go.AddComponent<Animator>();
        Set(go.AddComponent<SavingUI>(), "animator", animator);
        go.SetActive(true);
        Object.DontDestroyOnLoad(go);
        return animator;
    }

    [Fact]
    public void AnInteractionAtASavePointSavesWhenTheDifficultyKeepsFrequentCheckpoints()
    {
        // One active save point for the office scene, keyed to the FuseFixed event reward.
        // BuildLookUp runs after the list is replaced so that the manager can find the point.
        var savePoint = new SavePoint();
        Set(savePoint, "active", true);
        Set(savePoint, "sceneName", "PIZ_Night1_Office");
        Set(savePoint, "_reward", new Interaction.Reward { Give = Interaction.Reward.Type.Event, Identifier = "FuseFixed" });
        var manager = SingletonSO<SavePointsManagerSO>.Instance;
        Set(manager, "savePoints", new System.Collections.Generic.List<SavePoint> { savePoint });
        manager.BuildLookUp();
        Host.SetScenes(null, "PIZ_Night1_Office");
        SceneManager.LoadScene("PIZ_Night1_Office");
        Host.Frame(0.1f);

        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");
        string file = Path.Combine(DataPath, "GameSave_0.json");
        var fuse = new Interaction();
        fuse.Rewards.Add(new Interaction.Reward { Give = Interaction.Reward.Type.Event, Identifier = "FuseFixed" });
        // Without frequent checkpoints, the matching interaction records FuseFixed but writes no
        // file.
        fuse.Execute();
        Host.Frames(3, 0.1f);
        Assert.Contains("FuseFixed", GameSave.Current.EventsCompleted);
        Assert.False(File.Exists(file));

        GameSave.Current.Difficulty_FrequentCheckpoints = true;
        // An interaction whose reward matches no save point writes nothing, even with frequent
        // checkpoints on.
        var other = new Interaction();
        other.Rewards.Add(new Interaction.Reward { Give = Interaction.Reward.Type.Event, Identifier = "DoorOpened" });
        other.Execute();
        Host.Frames(3, 0.1f);
        Assert.False(File.Exists(file));

        // Repeating the fuse interaction with frequent checkpoints on writes the whole current
        // save, DoorOpened included.
        fuse.Execute();
        Host.Frames(3, 0.1f);
        Assert.Contains("DoorOpened", SlotOnDisk(0).EventsCompleted);
    }

    [Fact]
    public void ASpecialSaveEventReachesTheFileAloneAtOnce()
    {
        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");
        // Slot 0 is on disk before the special event, so the file checks below compare against
        // this written state.
        GameLoader.SaveGame(true);
        Animator indicator = SavingIndicator();

        GameSave.Current.EventsCompleted.Add("Unsaved");
        var lost = new Interaction();
        lost.Rewards.Add(new Interaction.Reward { Give = Interaction.Reward.Type.SpecialSaveEvent, Identifier = "RecentlyLostMinigame" });
        // Within two frames, a SpecialSaveEvent reward adds RecentlyLostMinigame to the slot file
        // without the unsaved Unsaved event. It also adds it to the current save and leaves the
        // saving indicator untouched.
        lost.Execute();
        Host.Frames(2, 0.1f);

        Assert.Contains("RecentlyLostMinigame", SlotOnDisk(0).EventsCompleted);
        Assert.DoesNotContain("Unsaved", SlotOnDisk(0).EventsCompleted);
        Assert.Contains("RecentlyLostMinigame", GameSave.Current.EventsCompleted);
        Assert.False(indicator.GetBool("SavingStarted") || indicator.GetBool("SavingCompleted"));
    }

    // What a slot's button shows: night, location, date and difficulty.
    static string Summary(SaveSlotItem item) => string.Join("|", System.Linq.Enumerable.Select(item.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text));

    [Fact]
    public void TheSaveSlotPanelListsTheNewestSaveFirstAndDeletesTheChosenOne()
    {
        // Select and DeleteSave get a key and a pad button each, and the returned map gives the
        // actions to press.
        var input = GameInputTests.MakeGameInput(("Select", "enter", "buttonSouth"), ("DeleteSave", "delete", "buttonNorth"));
        // slot takes the values 0 and then 2, leaving slot 1 with no file. Slot 2's save date is
        // two days after slot 0's, which makes it the newest.
        for (byte slot = 0; slot < 3; slot += 2)
        {
            var save = new GameSave("1.0") { Successful = true, SaveDate = new System.DateTime(2024, 1, 1 + slot), TimePrefix = "Night", DayNumber = "3", Location = "Pizzeria" };
            File.WriteAllText(Path.Combine(Application.persistentDataPath, $"GameSave_{slot}.json"), GameLoader.ToJson(save));
        }

        var root = new GameObject("SaveSlotPanel");
        // The panel stays inactive until every field is set, so SaveSlotPanel starts with all its
        // references in place.
        root.SetActive(false);
        var selection = new GameObject("Selection").AddComponent<SelectionManager>();
        selection.OnSelectionChanged = new UnityEvent<UnityEngine.UI.Selectable>();
        var content = new GameObject("Content", typeof(RectTransform));
        content.transform.SetParent(root.transform);
        var panel = root.AddComponent<SaveSlotPanel>();
        var items = new SaveSlotItem[3];
        for (int i = 0; i < 3; i++)
        {
            var button = new GameObject("SaveButton" + i).AddComponent<UnityEngine.UI.Button>();
            button.transform.SetParent(content.transform);
            // Set's result is the SaveSlotItem itself, numbered i, and it is stored in items.
            items[i] = Set(button.gameObject.AddComponent<SaveSlotItem>(), "saveSlotNumber", i);
            foreach (string text in new[] { "nightText", "locationText", "dateText", "difficultyText" })
            {
                var label = new GameObject(text).AddComponent<TMPro.TextMeshProUGUI>();
                label.transform.SetParent(button.transform);
                Set(items[i], text, label);
            }
            // A per-iteration local, so each click handler keeps its own item instead of sharing
            // the loop counter.
            SaveSlotItem item = items[i];
            button.onClick.AddListener(() => panel.SetSelectedButton(item));
        }
        GameObject Child(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform);
            go.SetActive(false);
            return go;
        }
        Set(panel, "selectionManager", selection);
        Set(panel, "SaveSlotButtons", items);
        Set(panel, "contentPanel", (RectTransform)content.transform);
        Set(panel, "panel", root);
        Set(panel, "deletePrompt", Child("DeletePrompt"));
        var deleteHint = Child("DeleteButtonPrompt");
        Set(panel, "deleteButtonPrompt", deleteHint);
        Set(panel, "customDifficultyPreview", Child("CustomDifficultyPreview"));
        Set(panel, "customDifficultyPreviewButtonPrompt", Child("CustomDifficultyPreviewButtonPrompt"));
        root.SetActive(true);
        Host.Frames(10, 0.1f);

        // The newest save moves to the top of Content, the older one comes next, and the empty
        // slot goes last. The newest is also selected, and the delete hint is shown.
        Assert.Equal(new[] { "SaveButton2", "SaveButton0", "SaveButton1" },
            new[] { content.transform.GetChild(0).name, content.transform.GetChild(1).name, content.transform.GetChild(2).name });
        Assert.Same(items[2].gameObject, selection.Selected.gameObject);
        Assert.True(deleteHint.activeSelf);
        Assert.True(panel.HasSaveInfo(0));
        Assert.False(panel.HasSaveInfo(1));
        // The labels read night, location, date and the default difficulty, in child order.
        Assert.Equal("Night 3|Pizzeria|" + new System.DateTime(2024, 1, 3) + "|Creepy", Summary(items[2]));

        // Presses DeleteSave to open the prompt and Select to confirm it, then lets five frames
        // pass.
        void Delete()
        {
            InputHost.Press(input["DeleteSave"]);
            InputHost.Release(input["DeleteSave"]);
            InputHost.Press(input["Select"]);
            InputHost.Release(input["Select"]);
            Host.Frames(5, 0.1f);
        }
        Delete();
        // Deleting the selected slot 2 removes its file, shows Empty with blank labels on its
        // button, and moves the selection to slot 0.
        Assert.False(File.Exists(Path.Combine(DataPath, "GameSave_2.json")));
        Assert.True(root.activeSelf);
        Assert.Same(items[0].gameObject, selection.Selected.gameObject);
        Assert.False(panel.HasSaveInfo(2));
        Assert.Equal("Empty|||", Summary(items[2]));

        Delete();
        Assert.False(File.Exists(Path.Combine(DataPath, "GameSave_0.json")));
        // Once the last save is gone, the panel hides itself.
        Assert.False(root.activeSelf);
    }
}
