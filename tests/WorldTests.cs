/*
 * Each test starts the first night through StartNight, then drives Oswald with presses on the
 * base's input actions and steps the host clock frame by frame. It checks his state, the room, the
 * save and the events it hears. Scene parts a test needs are built by hand: objects stay inactive
 * while their fields are set by name, and are turned on last. Helpers build a quick-time spawner,
 * the inventory page and owned items. The Furnish override puts the cat in the kitchen only when a
 * test has set withCat before the night starts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The player and the world of the adventure: Oswald walks and runs from the input, talks and interacts,
// hides, goes through doors into the next room, and the quick-time events, insanity and noise around him.
public class WorldTests : WorldTest
{
    [Fact]
    public void NightStartsWithOswaldAtTheSpawnPointOfItsFirstRoom()
    {
        StartNight();

        AssertNoErrors();
        Assert.Equal("OSH_Night1", LocationManager.LoadedNightConfig.prefixData);
        Assert.Equal("Kitchen", LocationManager.Instance.CurrentRoomName);
        Assert.Equal("OSH_Kitchen", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The spawn point of the first room; other tests measure Oswald's movement from this
        // position.
        Assert.Equal(new Vector3(0.5f, 0f, 0.5f), oswald.Position);
        Assert.True(oswald.gameObject.activeSelf);
        Assert.True(GameSave.Current.GetExploredRoom("Kitchen"));
    }

    // The HUD's heart monitor, once the night has readied the heart rate system, draws the shipped wave for Oswald's
    // heart rate point by point (its six points, at 70 beats a minute in half a second, after a second's wait).
    [Fact]
    public void TheHeartMonitorDrawsTheShippedWaveForOswaldsHeartRate()
    {
        StartNight();
        // The heart rate system exists before the monitor is activated and before
        // HeartRateUtility.Initialize runs.
        new GameObject("HeartRateSystem").AddComponent<HeartRateSystem>();
        var monitor = new GameObject("ECG");
        // Kept inactive until both line renderers and the sound player are set, so its activation
        // finds them.
        monitor.SetActive(false);
        var ecg = monitor.AddComponent<Electrocardiography>();
        var drawn = Child(monitor, "Drawn").AddComponent<LineRenderer>();
        Set(ecg, "LRBuffer", Child(monitor, "Drawing").AddComponent<LineRenderer>());
        Set(ecg, "LRStay", drawn);
        Set(ecg, "ecgSFX", monitor.AddComponent<MixedAudioPlayer>());
        int waves = 0;
        ecg.OnHeartDrawEnd = Event(() => waves++);
        monitor.SetActive(true);
        HeartRateUtility.Initialize();
        // 100 frames of 1/60 s take about 1.67 s. That covers the one-second wait plus the
        // half-second wave, but not a second full wave, so exactly one OnHeartDrawEnd is counted.
        Host.Frames(100, 1f / 60);

        Assert.Equal(1, waves);
        Assert.Equal(6, drawn.positionCount);
        AssertNoExceptions();
    }

    // The saved level is the loaded night's, as a story beat of night one checks it and a continued game reads it.
    [Fact]
    public void TheNightsLevelIsSavedAndItsStoryBeatsMatchIt()
    {
        StartNight();
        int matched = 0;
        var beat = new GameObject("NightOneBeat");
        beat.SetActive(false);
        // The beat is activated after its event is set, and it is expected to match exactly once
        // against night one's level.
        Set(beat.AddComponent<AutoCheckLevelNumber>(), "OnLevelMatched", Event(() => matched++));
        beat.SetActive(true);
        // Saves with the night loaded, then reads the first slot's file straight from DataPath to
        // check what a continued game would read.
        GameLoader.SaveGame(true);

        Assert.Equal(1, matched);
        var saved = GameLoader.FromJson<GameSave>(System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "GameSave_0.json")));
        Assert.Equal(("OSH_Night1", "Oswald's House"), (saved.LevelIdentifier, saved.Location));
    }

    [Fact]
    public void OswaldWalksWhereTheStickPointsRunsWhileRunIsHeldAndStopsWhenLetGo()
    {
        StartNight();
        Vector3 start = oswald.Position;

        InputHost.Press(move, new Vector2(-1f, 0f));
        // 50 frames of 0.02 s take one second. The 1.5-unit move west gives a walking speed of 1.5
        // units a second, checked to one decimal place.
        Host.Frames(50, 0.02f);
        Assert.Equal(-1.5f, oswald.Position.x - start.x, 1);
        Assert.Equal(AbsoluteDirectionEnum.West, oswald.FacingDirection);
        Assert.Equal("default_walk", oswald.GetCustomAnimator.Action);

        InputHost.Press(run);
        Host.Frames(10, 0.02f);
        Assert.True(oswald.IsRunning);
        Assert.Equal("default_run", oswald.GetCustomAnimator.Action);
        float x = oswald.Position.x;
        Host.Frames(50, 0.02f);
        // Another second of running covers 3 units, twice the walking speed.
        Assert.Equal(-3f, oswald.Position.x - x, 1);

        InputHost.Release(run);
        InputHost.Release(move);
        Host.Frames(5, 0.02f);
        Assert.False(oswald.IsRunning);
        // Five frames after both are released, the velocity is exactly zero, with no slide-out.
        Assert.Equal(Vector3.zero, oswald.Velocity);
        Assert.Equal("default_idle", oswald.GetCustomAnimator.Action);
        AssertNoErrors();
    }

    [Fact]
    public void RunningIntoTheStickOverAndOverTripsOswaldWhoGetsUpAndWalksOn()
    {
        StartNight();
        InputHost.Press(run);
        // Each round holds the stick for 10 frames (0.2 s) while run stays held, then lets go for
        // one frame, so the run starts and stops repeatedly. There are at most five rounds, and
        // the loop ends early once he stumbles.
        for (int i = 0; i < 5 && !oswald.IsStumbling; i++)
        {
            InputHost.Press(move, new Vector2(-1f, 0f));
            Host.Frames(10, 0.02f);
            InputHost.Release(move);
            Host.Frame(0.02f);
        }
        Assert.Equal(Oswald.TripStates.Stumbling, oswald.TripState);
        Assert.Equal("default_tripandfall", oswald.GetCustomAnimator.Action);
        // Stumbling takes input away from the player controller.
        Assert.False(controller.process);

        InputHost.Press(move, new Vector2(-1f, 0f));
        float x = oswald.Position.x;
        // 0.4 s with the stick held leaves x exactly unchanged while he is down. The next 1.2 s is
        // enough for him to get up and for the controller to take input again.
        Host.Frames(20, 0.02f);
        Assert.Equal(x, oswald.Position.x);
        Host.Frames(60, 0.02f);
        Assert.False(oswald.IsStumbling);
        Assert.True(controller.process);
        AssertNoErrors();
    }

    [Fact]
    public void RunningInTheDarkTripsOswaldAtTheNightsChance()
    {
        StartNight();
        // Seeds Unity's random sequence, so the trip roll happens at the same frame on every run.
        Random.InitState(7);
        InputHost.Press(run);
        InputHost.Press(move, new Vector2(-1f, 0f));
        // Two seconds of running with the kitchen lit never trips him.
        Host.Frames(100, 0.02f);
        Assert.False(oswald.IsStumbling);

        LocationManager.SetLight("Kitchen", false);
        // Once the light is off, he gets up to 100 frames (2 s) to trip, and the loop stops at the
        // first stumble.
        for (int i = 0; i < 100 && !oswald.IsStumbling; i++)
            Host.Frame(0.02f);
        AssertNoErrors();
        Assert.True(oswald.IsStumbling);
    }

    [Fact]
    public void TalkingToTheFridgeShowsItsLinesThenGivesItsRewardsOnce()
    {
        StartNight();
        InputHost.Press(move, new Vector2(-1f, 0f));
        // 0.7 s west at the walking speed measured above, about 1.05 units, puts the fridge
        // nearest.
        Host.Frames(35, 0.02f);
        InputHost.Release(move);
        Host.Frames(2, 0.02f);
        Assert.Equal("Fridge", oswald.NearestInteractable.name);

        Tap(interact);
        Host.Frames(2, 0.02f);
        Assert.True(textBox.IsInView);
        Assert.Equal("default_talk", oswald.GetCustomAnimator.Action);
        // The second tap ends the writing of the current line instead of advancing past it.
        Tap(interact);
        Assert.False(textBox.IsWriting);
        Tap(interact);
        Tap(interact);
        Tap(interact);
        Host.Frames(5, 0.02f);
        Assert.False(textBox.IsInView);
        // One battery and the completed event are recorded once the lines run out.
        Assert.Equal(1, GameSave.Current.GetOwnedAmount("Battery"));
        Assert.Contains("FridgeChecked", GameSave.Current.EventsCompleted);

        Host.Frames(60, 0.02f);
        // After 1.2 s the fridge is talked to again. Two taps close it this time, and the battery
        // count stays at 1, so the reward is given only the first time.
        Tap(interact);
        Host.Frames(2, 0.02f);
        Assert.True(textBox.IsInView);
        Tap(interact);
        Tap(interact);
        Host.Frames(5, 0.02f);
        Assert.False(textBox.IsInView);
        Assert.Equal(1, GameSave.Current.GetOwnedAmount("Battery"));
        AssertNoErrors();
    }

    [Fact]
    public void OswaldTriesALockedDoorThenGoesThroughItOnceUnlockedIntoTheLinkedDoorOfTheNextRoom()
    {
        StartNight();
        var door = Object.FindObjectOfType<InteractableDoor>();
        door.Lock();
        int locked = 0;
        door.LockedEvent = Event(() => locked++);
        InputHost.Press(move, new Vector2(1f, 0f));
        // 1.4 s east at walking speed brings Oswald to the door.
        Host.Frames(70, 0.02f);
        InputHost.Release(move);
        Tap(interact);
        Host.Frames(10, 0.02f);
        // Interact first sends him walking to the doorknob with the controller off.
        Assert.True(oswald.IsWalkingToDoorknob);
        Assert.False(controller.process);
        // Three seconds let the attempt finish. The locked event fires once, he is not left
        // opening the door, control returns and the room is unchanged.
        Host.Frames(30, 0.1f);
        Assert.Equal(1, locked);
        Assert.False(oswald.IsOpeningDoor);
        Assert.True(controller.process);
        Assert.Equal("Kitchen", LocationManager.Instance.CurrentRoomName);

        door.Unlock();
        Tap(interact);
        // After Unlock, six seconds cover the walk, the door and the room change. The lock count
        // stays at 1 because the event doesn't fire for the unlocked door.
        Host.Frames(60, 0.1f);
        AssertNoErrors();
        Assert.Equal(1, locked);
        Assert.Equal("Hallway", LocationManager.Instance.CurrentRoomName);
        Assert.Equal("Kitchen", LocationManager.Instance.PreviousRoomName);
        // He arrives at the hallway's linked door, facing east, the way he was going.
        Assert.Equal(new Vector3(-2.4f, 0f, 0.5f), oswald.Position);
        Assert.Equal(AbsoluteDirectionEnum.East, oswald.FacingDirection);
        Assert.True(controller.process);
    }

    [Fact]
    public void OswaldHidesInTheClosetOutOfReachAndClimbsOutWithInteract()
    {
        StartNight();
        InputHost.Press(move, new Vector2(1f, 0f));
        // 0.5 s east puts the closet nearest.
        Host.Frames(25, 0.02f);
        InputHost.Release(move);
        Host.Frames(2, 0.02f);
        Vector3 hidingAt = oswald.Position;
        Tap(interact);
        Host.Frames(5, 0.02f);
        Assert.True(oswald.IsHidden);
        // Hiding deactivates Oswald's object, and the save's insanity reads 1 afterwards.
        Assert.False(oswald.gameObject.activeSelf);
        Assert.Equal(1f, GameSave.Current.Insanity);

        InputHost.Press(move, new Vector2(1f, 0f));
        // 3.5 s of holding east while hidden leaves his position exactly where he hid.
        Host.Frames(35, 0.1f);
        InputHost.Release(move);
        Assert.Equal(hidingAt, oswald.Position);
        Tap(interact);
        Host.Frames(5, 0.02f);
        Assert.False(oswald.IsHiding);
        Assert.True(oswald.gameObject.activeSelf);
        InputHost.Press(move, new Vector2(-1f, 0f));
        Host.Frames(10, 0.02f);
        // After climbing out, walking west takes him left of the hiding spot, so movement works
        // again.
        Assert.True(oswald.Position.x < hidingAt.x);
        AssertNoErrors();
    }

    // A quick-time event spawner in the room, with the event prefab the game spawns.
    AutoQuickTimeEventSpawner Spawner(AutoQuickTimeEventSpawner.QTEType type, List<string> heard)
    {
        // The prefab's event components get empty events, so invoking them does nothing that
        // affects the test. Only the spawner's own OnSuccess and OnFailure add to the list.
        var prefab = Host.Prefab("QTE", typeof(AutoQuickTimeEvent));
        var quickTimeEvent = prefab.GetComponent<AutoQuickTimeEvent>();
        Set(quickTimeEvent, "AssetReference", actions);
        Set(quickTimeEvent, "m_graphicTest", Child(prefab, "Prompt").AddComponent<ConvertStringInputScript>());
        foreach (var e in new[] { "OnSuccess", "OnFailure", "OnPressed", "OnConsumed" })
            Set(quickTimeEvent, e, Event());
        var go = new GameObject("Spawner");
        // The spawner stays inactive until its type, prefab, Interact button and smash data are
        // set.
        go.SetActive(false);
        var spawner = go.AddComponent<AutoQuickTimeEventSpawner>();
        Set(spawner, "m_type", type);
        Set(spawner, "m_prefab", quickTimeEvent);
        // Interact is the only button the spawned event accepts, so any other press counts as
        // wrong.
        Set(spawner, "m_buttons", new[] { GameInput.KeyMap.Interact });
        Set(spawner, "m_smashData", new QuickTimeController.QTESmashData(2f, 0f, 10f, 5f, 1f, 1f, true, false, false));
        spawner.OnSuccess = Event(() => heard.Add("success"));
        spawner.OnFailure = Event(() => heard.Add("failure"));
        go.SetActive(true);
        return spawner;
    }

    [Fact]
    public void QuickTimeEventPassesOnItsButtonAndFailsOnAnotherOrWhenTimeRunsOut()
    {
        StartNight();
        var heard = new List<string>();
        var spawner = Spawner(AutoQuickTimeEventSpawner.QTEType.Single, heard);

        // Interact, the event's own button, succeeds within three frames, and no text box is left
        // showing.
        spawner.Spawn();
        Tap(interact);
        Host.Frames(3, 0.02f);
        Assert.Equal(new[] { "success" }, heard);
        Assert.False(textBox.IsInView);

        spawner.Spawn();
        // Run is the wrong button: the event fails, and the press doesn't start Oswald running.
        Tap(run);
        Host.Frames(3, 0.02f);
        Assert.False(oswald.IsRunning);
        spawner.Spawn();
        // With no press at all, 1.2 s lets the third event run out and fail. That gives the order
        // success, failure, failure.
        Host.Frames(60, 0.02f);
        Assert.Equal(new[] { "success", "failure", "failure" }, heard);
        AssertNoErrors();
    }

    // A scene's QTE loader has the game's prefab collection load the QTE button as the scene starts.
    [Fact]
    public void TheQTELoaderLoadsTheQTEButtonAsTheSceneStarts()
    {
        StartNight();
        var button = Host.Prefab("QTEButton");
        // The button prefab is registered as a resource under the path the loader loads from,
        // before the loader is created.
        Host.AddResource("Prefabs/QTEButton", button);
        new GameObject("QTELoader").AddComponent<QTELoader>().callAutomatically = true;
        Host.Frame(0.02f);
        // Reads the collection's entries by name and takes each entry's asset reference's loaded
        // asset, so the check finds the very prefab object that was registered.
        var loaded = ((System.Array)Get(PrefabCollectionScript.Instance, "PrefabDataCollection")).Cast<object>()
            .Select(entry => ((UnityEngine.AddressableAssets.AssetReference)Get(entry, "assetRef")).Asset);
        Assert.Contains(button, loaded);
        AssertNoErrors();
    }

    [Fact]
    public void SmashEventPassesOnceItsScoreIsHighEnoughBeforeItRunsOut()
    {
        StartNight();
        var heard = new List<string>();
        var spawner = Spawner(AutoQuickTimeEventSpawner.QTEType.Smash, heard);

        spawner.Spawn();
        for (int i = 0; i < 3; i++)
            Tap(interact);
        Host.Frames(120, 0.02f);
        Assert.Equal(new[] { "failure" }, heard);

        spawner.Spawn();
        // Up to six presses, stopping as soon as a second result is heard. The result is a success
        // within three frames.
        for (int i = 0; i < 6 && heard.Count < 2; i++)
            Tap(interact);
        Host.Frames(3, 0.02f);
        Assert.Equal(new[] { "failure", "success" }, heard);
        AssertNoErrors();
    }

    // In single-press mode a smash event is won by a press, and reported once; a single event waits for its press.
    [Fact]
    public void InSinglePressModeOnePressWinsASmashEventOnceAndASingleEvent()
    {
        StartNight();
        QTEModeLoader.Instance.SetSinglePressMode(true);
        var heard = new List<string>();

        Spawner(AutoQuickTimeEventSpawner.QTEType.Smash, heard).Spawn();
        // Stops tapping at the first result. Ten frames later the list still holds a single
        // success, so the smash event didn't report again.
        for (int i = 0; i < 6 && heard.Count == 0; i++)
            Tap(interact);
        Host.Frames(10, 0.02f);
        Assert.Equal(new[] { "success" }, heard);

        Spawner(AutoQuickTimeEventSpawner.QTEType.Single, heard).Spawn();
        // In single-press mode the single event is still unresolved after 1.2 s with no press, and
        // the later tap gives the second success.
        Host.Frames(60, 0.02f);
        Tap(interact);
        Host.Frames(3, 0.02f);
        Assert.Equal(new[] { "success", "success" }, heard);
        // The mode is set back before the final check.
        QTEModeLoader.Instance.SetSinglePressMode(false);
        AssertNoErrors();
    }

    // A shmup played in the night and won (its minute survived, no enemy left) records its task in the save.
    [Fact]
    public void AShmupWonInTheNightRecordsItsTaskInTheSave()
    {
        StartNight();
        var shmup = new GameObject("Shmup");
        shmup.SetActive(false);
        var game = shmup.AddComponent<ShmupMinigame>();
        Set(game, "gamecenter", Child(shmup, "Center"));
        Set(game, "enemyCenter", Child(shmup, "EnemyArea"));
        int won = 0;
        Set(game, "OnSuccessEvent", Event(() => won++));
        shmup.SetActive(true);
        // 620 frames of 0.1 s are 62 s, just past the minute the game must be survived.
        Host.Frames(620, 0.1f);

        Assert.Equal(1, won);
        // The task id is the night's level prefix followed by _Event_ and the minigame's name.
        Assert.Contains("OSH_Night1_Event_ShmupMinigame", GameSave.Current.TasksCompleted);
        AssertNoErrors();
    }

    [Fact]
    public void TheDarkRaisesInsanityEveryTenSecondsUntilTheFlashlightIsOn()
    {
        // Both are set before StartNight, so the night starts with them. The full battery can't
        // run out in the ten seconds the flashlight is on.
        GameSave.Current.Insanity = 24f;
        GameSave.Current.Battery = 100f;
        StartNight();
        Assert.Equal(InsanityLevels.NONE, BaseInsanitySystem.InsanityLevels);

        LocationManager.SetLight("Kitchen", false);
        // 15 s in the dark takes insanity from 24 to 26 and the level from NONE to LOW.
        Host.Frames(150, 0.1f);
        Assert.Equal(26f, GameSave.Current.Insanity);
        Assert.Equal(InsanityLevels.LOW, BaseInsanitySystem.InsanityLevels);

        Tap(flashlight);
        Host.Frames(10, 0.1f);
        Assert.Equal(Oswald.FlashlightState.Equipped, oswald.CurrentFlaslightState);
        Assert.True(oswald.Flashlight.activeSelf);
        float battery = GameSave.Current.Battery;
        // With the flashlight on, ten seconds leave insanity at 26 and use 75 battery, 7.5 a
        // second, compared to whole units.
        Host.Frames(100, 0.1f);
        Assert.Equal(26f, GameSave.Current.Insanity);
        Assert.Equal(battery - 75f, GameSave.Current.Battery, 0);
        AssertNoErrors();
    }

    // At high insanity, a minute without input brings the idle glitch from the game's prefab collection.
    [Fact]
    public void AMinuteIdleAtHighInsanityBringsTheIdleGlitch()
    {
        GameSave.Current.Insanity = 90f;
        StartNight();
        // The glitch prefab is registered as a resource after the night has started, but before
        // the handler that spawns it exists.
        Host.AddResource("Prefabs/IdleGlitch", Host.Prefab("IdleGlitch"));
        new GameObject("InsanityFX").AddComponent<InsanitySystemFXHandler>();
        // 59 s idle is not enough. Two seconds more, 61 s in all, passes the minute and spawns the
        // clone and marks the save.
        Host.Frames(590, 0.1f);
        Assert.Null(GameObject.Find("IdleGlitch(Clone)"));
        Host.Frames(20, 0.1f);
        Assert.NotNull(GameObject.Find("IdleGlitch(Clone)"));
        Assert.True(GameSave.Current.SpawnedIdleGlitch);
        AssertNoExceptions();
    }

    [Fact]
    public void RunningFootstepsBuildUpNoiseThatFadesOnceOswaldStops()
    {
        StartNight();
        InputHost.Press(move, new Vector2(-1f, 0f));
        // Two seconds of walking makes no noise; only running adds to it.
        Host.Frames(20, 0.1f);
        Assert.Equal(0f, NoiseSystem.Instance.NoiseLevel);

        InputHost.Press(run);
        Host.Frames(40, 0.1f);
        InputHost.Release(move);
        Host.Frame(0.1f);
        float loud = NoiseSystem.Instance.NoiseLevel;
        // Four seconds of running raise the level to between 25 and 30.
        Assert.InRange(loud, 25f, 30f);
        Host.Frames(5, 0.1f);
        // The level holds for half a second after he stops, then falls by 15 to 18 over the next
        // 2.5 s, 6 to 7.2 a second.
        Assert.Equal(loud, NoiseSystem.Instance.NoiseLevel);
        Host.Frames(25, 0.1f);
        Assert.InRange(NoiseSystem.Instance.NoiseLevel, loud - 18f, loud - 15f);
        AssertNoErrors();
    }

    // The night's HUD, as the shipped night sets it: the item bar, the objectives and the noise gauge show, and the
    // shown gauge lets noise build up.
    [Fact]
    public void TheShippedNightShowsTheItemBarObjectivesAndNoiseGauge()
    {
        StartNight();
        var hud = new GameObject("MainHUD");
        hud.SetActive(false);
        hud.AddComponent<CanvasGroup>();
        var handler = hud.AddComponent<MainHUDHandler>();
        // Each named part gets its own child canvas group, set into the handler's field of the
        // same name, and the groups are kept to check their alpha.
        var parts = new[] { "items", "objectives", "noiseGauge" }.Select(part =>
        {
            var group = Child(hud, part).AddComponent<CanvasGroup>();
            Set(handler, part, group);
            return group;
        }).ToArray();
        hud.SetActive(true);
        Host.Frames(10, 0.1f);

        // The first three flags of the visibility state are shown and the fourth hidden.
        Assert.Equal((true, true, true, false), handler.GetStateVisibility());
        Assert.All(parts, part => Assert.Equal(1f, part.alpha));
        // Noise added in the kitchen at Oswald's position raises the level at once, with no frame
        // stepped.
        NoiseSystem.Instance.AddNoise(10f, oswald.Position, "Kitchen");
        Assert.True(NoiseSystem.Instance.NoiseLevel > 0f);
        AssertNoExceptions();
    }

    /// <summary>
    /// Read by Furnish while StartNight builds the rooms, so a test must set it before starting the
    /// night.
    /// </summary>
    bool withCat;
    /// <summary>
    /// The cat object Furnish built, kept so a test can check whether it was turned on.
    /// </summary>
    GameObject cat;

    // Jinx's spot in the kitchen: the cat, hidden until she turns up, with her animator and sounds.
    protected override void Furnish(Room room, string other)
    {
        // Only the kitchen gets the cat, and only when the running test asked for it.
        if (!withCat || room.name != "Kitchen") return;
        var spot = Child(room.gameObject, "Jinx").AddComponent<CatStateMachine>();
        cat = Child(spot.gameObject, "Cat");
        // Starts inactive, so an active cat after the night starts means she turned up.
        cat.SetActive(false);
        Set(spot, "_cat", cat);
        Set(spot, "_animator", cat.AddComponent<Animator>());
        Set(spot, "_spriteRenderer", cat.AddComponent<SpriteRenderer>());
        var sounds = spot.gameObject.AddComponent<CatSFX>();
        // One empty clip, so the meow sound has a clip to pick.
        Set(sounds, "_clipsMeow", new[] { new AudioClip() });
        Set(sounds, "_sourceMeow", spot.gameObject.AddComponent<MixedAudioPlayer>());
        Set(spot, "_catSFX", sounds);
    }

    [Fact]
    public void JinxTurnsUpInTheRoomOswaldComesIntoAtTheShippedChance()
    {
        withCat = true;
        // ActiveRoom is static, so it is cleared before the night starts.
        CatStateMachine.ActiveRoom = string.Empty;
        StartNight();

        Assert.True(cat.activeSelf);
        Assert.Equal("Kitchen", CatStateMachine.ActiveRoom);
        AssertNoExceptions();
    }

    // An area's music handler as the scene keeps it (here a prefab the game copies): once the game has been finished,
    // the area's original music plays while its alternative isn't picked.
    [Fact]
    public void AnAreasMusicHandlerPlaysTheOriginalMusicItsSceneGaveIt()
    {
        // Three stars in the global save, the state the music handler checks.
        GlobalSave.Current.SetInt(StarSystem.STARS_SAVE_ID, 3);
        var prefab = Host.Prefab("Music Area", typeof(AltMusicHandler));
        // The handler's location points at the prefab itself. Unity's Instantiate remaps
        // references within the copied hierarchy, so the copy's handler looks in the copy.
        prefab.GetComponent<AltMusicHandler>().altMusicLocation = prefab;
        foreach (var (field, name) in new[] { ("m_OriginalMusic", "Original"), ("m_AltMusic", "Alternative") })
        {
            var music = Child(prefab, name).AddComponent<MixedAudioPlayer>();
            music.mixedAudio.Clip = new AudioClip { name = name, length = 60f };
            Set(prefab.GetComponent<AltMusicHandler>(), field, music);
        }

        // The check runs on the copy, and the two players are looked up by child name in the copy.
        var area = Object.Instantiate(prefab);
        area.GetComponent<AltMusicHandler>().AltMusicCheck();
        Assert.True(area.transform.Find("Original").GetComponent<MixedAudioPlayer>().HasActiveSound());
        Assert.False(area.transform.Find("Alternative").GetComponent<MixedAudioPlayer>().HasActiveSound());
        AssertNoErrors();
    }

    // The kitchen's light switch turns its lights off and on again; the house's lights-off ambience, kept with the
    // audio manager over the scenes, plays while they are off.
    [Fact]
    public void TheLightSwitchTogglesTheRoomsLightsAndTheHousesLightsOffAmbience()
    {
        var audio = new GameObject("AudioManager");
        // Kept over scene loads and created before StartNight, so the night's scenes find the
        // audio manager and the ambience player already there.
        Object.DontDestroyOnLoad(audio);
        audio.AddComponent<AudioManager>();
        var ambience = audio.AddComponent<NoLightsAmbiencePlayer>().oshAmbience = Child(audio, "House Dark").AddComponent<MixedAudioPlayer>();
        ambience.mixedAudio.Clip = new AudioClip { name = "House Dark", length = 30f };
        ambience.mixedAudio.Mix = ScriptableObject.CreateInstance<AudioMix>();
        StartNight();

        // The switch is toggled directly on the current room, without Oswald walking to it.
        var kitchen = LocationManager.Instance.CurrentRoom;
        kitchen.OnSwitchToggleLight();
        Assert.False(LocationManager.Instance.IsRoomLit("Kitchen"));
        Assert.True(ambience.HasActiveSound());
        kitchen.OnSwitchToggleLight();
        Assert.True(LocationManager.Instance.IsRoomLit("Kitchen"));
        Assert.False(ambience.HasActiveSound());
    }

    /// <summary>
    /// Creates an object with a RectTransform under the given parent. The cast holds because that
    /// component stands in for the object's Transform.
    /// </summary>
    static RectTransform Rect(string name, Transform parent) => (RectTransform)new GameObject(name, typeof(RectTransform)) { transform = { parent = parent } }.transform;

    // The pause menu's inventory page (inactive): a grid of nine slots, the selector, the item's name and picture, and the
    // sketchbook that it opens.
    static InventorySystemScript InventoryPage()
    {
        var panel = new GameObject("Inventory", typeof(RectTransform));
        // The page stays inactive until the caller turns it on, after every field below is set.
        panel.SetActive(false);
        var inventory = panel.AddComponent<InventorySystemScript>();
        panel.AddComponent<ProtottypeItemUI>();
        var content = Rect("Content", panel.transform);
        inventory.ContentPanel = content;
        // Nine slots, each with a drop target and a Count text child, added in order to the page's
        // slot list.
        for (int i = 0; i < 9; i++)
        {
            var slot = Rect("Slot" + i, content);
            slot.gameObject.AddComponent<InventoryItemDrop>();
            Rect("Count", slot).gameObject.AddComponent<UnityEngine.UI.Text>();
            inventory.ListSlots.Add(slot.gameObject);
        }
        inventory.PrefabItemIcon = Host.Prefab("ItemIcon", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(Draggable));
        inventory.UIDescriptionImage = Rect("Picture", panel.transform).gameObject;
        inventory.UIDescriptionImage.AddComponent<UnityEngine.UI.Image>();
        inventory.UIDescriptionText = Rect("Description", panel.transform).gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        inventory.ItemName = Rect("Name", panel.transform).gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        foreach (string rect in new[] { "_ItemSelector", "_ItemSelector_Hover", "_ItemActivateButton" })
            Set(inventory, rect, Rect(rect, panel.transform));
        Set(inventory, "interactKey", Rect("Key", panel.transform).gameObject);
        panel.AddComponent<UnityEngine.UI.ScrollRect>().content = content;
        Set(inventory, "snapScroller", panel.AddComponent<SnapScrolling>());
        // The sketchbook starts inactive, so it being active later shows that the inventory opened
        // it.
        var sketchbook = Rect("Sketchbook", panel.transform).gameObject;
        sketchbook.SetActive(false);
        Set(inventory, "SketchbookPanel", sketchbook.AddComponent<SketchbookPanel>());
        return inventory;
    }

    static void Owns(params string[] items)
    {
        foreach (string item in items)     // as a save holds them
            GameSave.Current.GetOwnedItems()[item] = new GameSave.SavedItem { amount = 1, sprite = item };
    }

    // The inventory: the items owned, each as the item database describes it (its menu name, whether it can be used
    // from there); Interact uses the selected one, and the sketchbook opens.
    [Fact]
    public void TheInventoryShowsTheItemsOwnedAndInteractUsesTheSelectedOne()
    {
        StartNight();
        Owns("Flashlight", "Sketchbook");
        var inventory = InventoryPage();
        inventory.gameObject.SetActive(true);

        // Sketchbook is listed first although Flashlight was added to the save first, so the order
        // comes from the page and not from the save. Only the sketchbook can be used from the
        // menu.
        Assert.Equal(new[] { ("Sketchbook", true), ("Flashlight", false) },
            inventory.InventoryItems.Select(item => (item.ItemName, item.InInventoryUsable)));
        Assert.Equal("Sketchbook", inventory.ItemName.text);
        // Interact acts on the selected item, the sketchbook, which is selected first.
        Tap(interact);
        Assert.True(((SketchbookPanel)Get(inventory, "SketchbookPanel")).gameObject.activeSelf);
        AssertNoErrors();
    }

    // An item's menu that the prefab collection doesn't hold opens nothing and leaves the menus free: the inventory
    // opens next.
    [Fact]
    public void AnItemMenuThatIsNotInTheCollectionLeavesTheNextMenuFreeToOpen()
    {
        StartNight();
        // Only the inventory is registered as a prefab resource, so the ticket's item menu has
        // nothing to open.
        Host.AddResource("Prefabs/Inventory", Host.Prefab("Inventory"));
        var menus = new GameObject("MenuController").AddComponent<MenuController>();
        Owns("Ticket");
        MenuControllerUtility.OpenItemMenu("Ticket");
        Host.Frame(0.1f);
        Assert.False(menus.HasActiveMenu);

        // OpenMenu reports that it opened, and the clone of the registered prefab is in the scene.
        Assert.True(menus.OpenMenu("Inventory"));
        Host.Frame(0.1f);
        Assert.True(menus.HasActiveMenu);
        Assert.NotNull(GameObject.Find("Inventory(Clone)"));
    }

    // The Lorvetia games won in the night record each its own task.
    [Fact]
    public void BoilingWaterAndDecapitationWonInTheNightRecordTheirOwnTasks()
    {
        StartNight();
        // Each game gets its own GreyGirl object, so the two don't share one.
        var boilingGirl = new GameObject("GreyGirl");
        var boiling = new GameObject("Boiling");
        boiling.SetActive(false);
        var boilingGame = boiling.AddComponent<BoilingMain>();
        Set(boilingGame, "GreyGirlObject", boilingGirl);
        Set(boilingGame, "LivesLabel", Child(boiling, "Lives").AddComponent<TMPro.TextMeshProUGUI>());
        Set(boilingGame, "BoilingWaterMovement", Child(boiling, "Water").AddComponent<MovingFloor>());
        boiling.SetActive(true);
        Host.Frame(0.1f);
        // After one frame the end is reached by calling ReachedTheEnd directly, not by playing the
        // game.
        boilingGame.ReachedTheEnd();
        var decapitationGirl = new GameObject("GreyGirl");
        var decapitation = new GameObject("Decapitation");
        decapitation.SetActive(false);
        var decapitationGame = decapitation.AddComponent<DecapitationMain>();
        Set(decapitationGame, "GreyGirlObject", decapitationGirl);
        Set(decapitationGame, "LivesLabel", Child(decapitation, "Lives").AddComponent<TMPro.TextMeshProUGUI>());
        decapitation.SetActive(true);
        Host.Frame(0.1f);
        decapitationGame.ReachedTheEnd();

        // Only tasks containing "Atari" are compared, in the order the two games were won.
        Assert.Equal(new[] { "OSH_Night1_Event_AtariBoilingWater", "OSH_Night1_Event_AtariDecapitation" },
            GameSave.Current.TasksCompleted.Where(task => task.Contains("Atari")));
    }

    // The music's speed by Oswald's distance, placed with no director to drive, leaves the night running.
    [Fact]
    public void AMusicSpeedByDistanceWithNoDirectorLeavesTheNightRunning()
    {
        StartNight();
        var speed = new GameObject("MusicSpeed");
        speed.SetActive(false);
        var bySpeed = speed.AddComponent<DirectorSpeedByOswaldDistance>();
        Set(bySpeed, "Min", Child(speed, "Min").transform);
        Set(bySpeed, "Max", Child(speed, "Max").transform);
        ((Transform)Get(bySpeed, "Max")).position = new Vector3(10f, 0f, 0f);
        speed.SetActive(true);
        Host.Frames(10, 0.1f);
        AssertNoErrors();
    }

    // Using an item on a thing that needs one: Interact by it opens the item slider (clearing the placeholder it
    // starts with) on the items owned, and Interact again uses the one selected.
    [Fact]
    public void AnItemIsUsedOnAThingThatNeedsItFromTheItemSlider()
    {
        StartNight();
        Owns("Ticket");
        var slider = InventorySlider.Instance;
        var page = InventoryPage();
        page.gameObject.SetActive(true);
        // The slider draws its items from this inventory page and instantiates the prefab set
        // below for each one.
        Set(slider, "_Inventory", page);
        var item = Host.Prefab("SliderItem", typeof(RectTransform));
        var view = item.AddComponent<ItemInteractable>();
        Set(view, "imageComponent", item.AddComponent<UnityEngine.UI.Image>());
        Set(view, "textMeshProUGUIcomponent", Rect("Name", item.transform).gameObject.AddComponent<TMPro.TextMeshProUGUI>());
        Set(slider, "itemToInstatiate", item);
        Set(slider, "_NameLabel", new GameObject("Name").AddComponent<TMPro.TextMeshProUGUI>());
        Set(slider, "_ItemCount", new GameObject("Count").AddComponent<TMPro.TextMeshProUGUI>());
        Set(slider, "_QIcon", new GameObject("Q"));
        Set(slider, "_EIcon", new GameObject("E"));
        // the scene's slider holds a placeholder item, which its Awake finds
        Set(slider, "_AllItems", new List<ItemInteractable> { Object.Instantiate(item).GetComponent<ItemInteractable>() });

        var counter = new GameObject("PrizeCounter");
        counter.transform.position = new Vector3(0.8f, 0f, 0.5f);
        var interactable = counter.AddComponent<InteractableCommon>();
        // The counter's interaction needs the Ticket in the save, and its dialogue has Oswald ask
        // for a prize.
        interactable.GetInteractions.Add(new Interaction
        {
            Conditions = { new Interaction.Condition { Requires = Interaction.Condition.Type.OwnsItem, Identifier = "Ticket" } },
            Dialogue = { new TextBox.Message { speaker = oswald, text = "One prize, please." } },
        });
        // After this the counter also holds the managed interactable and proximity trigger that
        // the next lines fetch.
        InRange(interactable);
        var managed = counter.GetComponent<ManagedInteractable>();
        // The interaction prompt needs an icon child.
        Rect("Icon", managed.InteractionPrompt.transform);
        int used = 0;
        // The counter accepts only the Ticket; using it counts once.
        managed.onCorrectItemEvents.Add(new InventorySliderUseItemEvents { ItemID = "Ticket", useItemEvent = Event(() => used++) });
        // Makes the trigger fire when it starts, so Oswald, 0.3 units from the counter, is already
        // in range after five frames.
        Set(counter.GetComponent<ProximityTrigger>(), "InvokeAtStart", true);
        Host.Frames(5, 0.02f);

        Tap(interact);
        // The first Interact opens the slider with the ticket selected, so the placeholder it
        // started with is no longer the selected item.
        Assert.True(slider.SliderActive());
        Assert.Equal("Ticket", slider.SelectedItem().ItemId);
        Host.Frames(5, 0.02f);
        // The second Interact uses the ticket on the counter, fires its event once and closes the
        // slider.
        Tap(interact);
        Assert.Equal(1, used);
        Assert.False(slider.SliderActive());
        AssertNoErrors();
    }
}
