/*
 * Drives NoxConsole.Execute with typed lines and checks their effects on saves, scenes, god mode,
 * inventory and jumpscare hooks. Execute returns false for a line that matches no command or whose
 * arguments don't fit. It returns true otherwise, even when devMode rejects the command and only
 * logs a message. Log output is gathered in written through Application.logMessageReceived.
 * Dispose restores devMode, god mode and the jumpscare hook flag, which are static and would
 * otherwise carry over into later tests. Some commands act over several frames, so tests advance
 * Host frames before checking files and scenes.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

// The developer console: a typed line runs the game's [NoxCommand] of its alias with the arguments converted.
public class NoxConsoleTests : GameTest
{
    /// <summary>
    /// Every logged message text, in the order received. Tests search it for the console's replies.
    /// </summary>
    readonly List<string> written = new List<string>();

    public NoxConsoleTests()
    {
        // Subscribes when the test object is built, before any step runs, so replies logged during
        // Execute are captured.
        Application.logMessageReceived += (text, stack, type) => written.Add(text);
    }

    public override void Dispose()
    {
        NoxCommandList.devMode = true;
        GameManager.IsGodeMode = false;
        NoxCommandHook.ConsumableEventHookFlag = false;
        base.Dispose();
    }

    [Fact]
    public void BackupCommandsKeepTheCurrentGameAndBringItBack()
    {
        Host.SetScenes(null, "PIZ_Episode1_MainScene");
        new GameObject("GameManager").AddComponent<GameManager>().enabled = false; // a game is running
        new GameObject("SaveLoadManager").AddComponent<SaveLoadManager>();
        GameLoader.CurrentSaveSlot = 1;
        GameLoader.GameSaves[1] = new GameSave("1.0");
        GameSave.Current.EventsCompleted.Add("Intro");

        // create-backup writes the current save to the slot 20 file without changing
        // CurrentSaveSlot, and one frame is enough for the file to hold Intro.
        Assert.True(NoxConsole.Execute("create-backup"));
        Host.Frame(0.1f);
        Assert.Equal(1, GameLoader.CurrentSaveSlot);
        Assert.Contains("Intro", GameLoader.FromJson<GameSave>(File.ReadAllText(Path.Combine(DataPath, "GameSave_20.json"))).EventsCompleted);

        GameSave.Current.EventsCompleted.Add("Generator");
        // load-backup brings slot 20 back as a separate GameSave object under slot 1, dropping the
        // event added after the backup. It also sets ConsumeGameSaveHandler and reloads the main
        // scene.
        Assert.True(NoxConsole.Execute("load-backup"));
        Host.Frames(2, 0.1f);
        Assert.Equal(1, GameLoader.CurrentSaveSlot);
        Assert.DoesNotContain("Generator", GameSave.Current.EventsCompleted);
        Assert.NotSame(GameLoader.GameSaves[20], GameSave.Current);
        Assert.True(GameSaveHandler.ConsumeGameSaveHandler);
        Assert.Equal("PIZ_Episode1_MainScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LoadStartsANewGameAtTheNamedLevel()
    {
        Host.SetScenes(null, "OSH_Day2_MainScene");
        new GameObject("SaveLoadManager").AddComponent<SaveLoadManager>();
        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");
        GameSave.Current.EventsCompleted.Add("Intro");

        // The words "osh day 2" select OSH_Day2_MainScene. The fresh save written to slot 0 has
        // TimePrefix Day, DayNumber 2 and LevelID 4, and no completed events, so Intro is gone.
        Assert.True(NoxConsole.Execute("load osh day 2"));
        Host.Frames(2, 0.1f);
        Assert.Equal("OSH_Day2_MainScene", SceneManager.GetActiveScene().name);
        GameSave saved = GameLoader.FromJson<GameSave>(File.ReadAllText(Path.Combine(DataPath, "GameSave_0.json")));
        Assert.Equal(("Day", "2", 4), (saved.TimePrefix, saved.DayNumber, saved.LevelID));
        Assert.Empty(saved.EventsCompleted);

        // loadpiz 9 leaves the active scene as it was but sets the current save's DayNumber to 6.
        Assert.True(NoxConsole.Execute("loadpiz 9"));
        Host.Frames(2, 0.1f);
        Assert.Equal("OSH_Day2_MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal("6", GameSave.Current.DayNumber);
    }

    // A jump state puts the save at a quest's objective, with what the objectives before it leave in the save, and
    // loads the level's main scene from the shipped level data.
    [Fact]
    public void AJumpStateLoadsTheLevelAtTheNamedObjective()
    {
        Host.SetScenes(null, "OSH_Night1_MainScene");
        GameLoader.CurrentSaveSlot = 0;
        GameLoader.GameSaves[0] = new GameSave("1.0");
        GameSave.Current.EventsCompleted.Add("Old");
        var quest = ScriptableObject.CreateInstance<Quest>();
        Set(quest, "identifier", "OSH/Night1");
        var container = ScriptableObject.CreateInstance<JumpStateDebug.JumpStateContainer>();
        var start = new JumpStateDebug.JumpStateObjective { identifier = "START" };
        start.data.eventsCompleted.Add("NoteRead");
        // START's data carries NoteRead, and FIND_KEY is objective 1 after it. Jumping to FIND_KEY
        // must therefore leave exactly NoteRead in the save, replacing the Old event of the
        // earlier save.
        container.stateList.Add(new JumpStateDebug.JumpStateQuest { quest = quest, levelDatabasePrefix = "OSH_Night1",
            questDataList = { start, new JumpStateDebug.JumpStateObjective { identifier = "FIND_KEY", questObjectiveID = 1 } } });
        var jump = new GameObject("JumpState").AddComponent<JumpState>();
        Set(jump, "_container", container);
        jump.SetObjectiveIdentifier("FIND_KEY");

        // Twenty frames give the jump time to load the scene. LevelID 2 and the scene name come
        // from the shipped level data for the OSH_Night1 prefix.
        jump.Jump();
        Host.Frames(20, 0.1f);
        Assert.Equal(2, GameSave.Current.LevelID);
        Assert.Equal(new[] { "NoteRead" }, GameSave.Current.EventsCompleted);
        Assert.Equal("OSH/Night1", GameSave.Current.TrackingQuest);
        Assert.Equal("OSH_Night1_MainScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ReadyscareArmsTheNextJumpscareHookOnce()
    {
        int scares = 0;
        // Each trigger stays inactive until its listener is attached, so activating it is the
        // first moment it can fire.
        GameObject Hook()
        {
            var go = new GameObject("JumpscareTrigger");
            go.SetActive(false);
            var hook = go.AddComponent<NoxCommandHook>();
            hook.OnHookCalled = new UnityEvent();
            hook.OnHookCalled.AddListener(() => scares++);
            return go;
        }
        var first = Hook();
        var second = Hook();

        Assert.True(NoxConsole.Execute("readyscare"));
        Assert.Contains("[NoxConsole] A jumpscare trigger is ready.", written);
        // Both hooks are activated after readyscare, yet only one scare is counted, because the
        // command arms a single hook.
        first.SetActive(true);
        second.SetActive(true);
        Assert.Equal(1, scares);
    }

    [Fact]
    public void LinesThatDontFitOrComeOutsideDevModeChangeNothing()
    {
        GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave("1.0");
        // Each line fails to match or fit, returns false, and leaves the new save's default
        // difficulty Creepy in place.
        Assert.False(NoxConsole.Execute("brightness bright"));
        Assert.False(NoxConsole.Execute("setdiff"));
        Assert.False(NoxConsole.Execute("no-such-command"));
        Assert.Equal(GameSave.GameDifficulties.Creepy, GameSave.Current.DifficultyLevel);

        // With devMode off, godmode still returns true, but god mode stays off and the console
        // logs that the command is not valid.
        NoxCommandList.devMode = false;
        Assert.True(NoxConsole.Execute("godmode"));
        Assert.False(GameManager.IsGodeMode);
        Assert.Contains("[NoxConsole] Not a valid command", written);

        // IAMLAZYAF is accepted while devMode is off, and after it godmode takes effect.
        Assert.True(NoxConsole.Execute("IAMLAZYAF"));
        Assert.True(NoxConsole.Execute("godmode"));
        Assert.True(GameManager.IsGodeMode);
        // The hyphen in the argument becomes a space in the stored name Party Hat.
        Assert.True(NoxConsole.Execute("setinteract Party-Hat on"));
        Assert.Contains("Party Hat", GameSave.Current.InteractedObjects);
    }

    // The console's window as the scene essentials hold it: the Console key shows its input field, a line typed and
    // submitted there runs, and the key hides the field again.
    [Fact]
    public void TheConsoleKeyShowsTheWindowWhoseSubmittedLineRuns()
    {
        // Builds the input in code: a Console button in the Player map, handed to PlayerInput on
        // the GameInput object, plus an EventSystem for the field's submit.
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var key = asset.AddActionMap("Player").AddAction("Console", InputActionType.Button);
        var input = new GameObject("GameInput");
        input.AddComponent<PlayerInput>().actions = asset;
        input.AddComponent<GameInput>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var window = new GameObject("NoxConsole", typeof(RectTransform));
        // The window is built inactive and activated only after inputField is set, so
        // NoxConsoleWindow starts up with the field already in place.
        window.SetActive(false);
        var field = new GameObject("Input", typeof(RectTransform)).AddComponent<TMPro.TMP_InputField>();
        field.transform.SetParent(window.transform);
        field.gameObject.SetActive(false);
        Set(window.AddComponent<NoxConsoleWindow>(), "inputField", field);
        window.SetActive(true);

        // A press and release of Console shows the field, and the same again hides it.
        InputHost.Press(key);
        InputHost.Release(key);
        Assert.True(field.gameObject.activeSelf);
        field.text = "godmode";
        field.OnSubmit(new BaseEventData(EventSystem.current));   // the return key
        Assert.True(GameManager.IsGodeMode);
        // Submitting runs the line and then clears the field's text.
        Assert.Equal("", field.text);

        InputHost.Press(key);
        InputHost.Release(key);
        Assert.False(field.gameObject.activeSelf);
    }

    // The console gives an item only when the game knows it: one with an icon in the item database.
    [Fact]
    public void GiveitemGivesAnItemThatTheGameKnows()
    {
        GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave("1.0");
        // Battery is in the item database, so three are owned afterwards. Crowbar is not, so its
        // give is refused with the Invalid amount message while Execute still returns true.
        Assert.True(NoxConsole.Execute("giveitem Battery 3 Battery"));
        Assert.Equal(3, GameSave.Current.GetOwnedAmount("Battery"));

        Assert.True(NoxConsole.Execute("giveitem Crowbar 1 Crowbar"));
        Assert.Equal(0, GameSave.Current.GetOwnedAmount("Crowbar"));
        Assert.Contains("[NoxConsole] Invalid amount", written);
    }
}
