/*
 * Plays six story minigames through whole runs: Save Them, the vent heart monitor, heartbeat
 * hiding, Atari Starvation, Lorvetia Decapitation and the phone keypad. Each Make method builds
 * the game under an inactive root and fills the components' members by name with Fields. It then
 * activates the root and advances Host by frames so startup runs on the finished wiring. The tests
 * send input with Press, Release and Tap and count the win and loss UnityEvents. They then check
 * the game state, the save's completion lists and which end scene is loaded. The vent tests hook
 * static CurrentWaveType events through the onEnter and onExit fields, and Dispose unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EkgMinigame;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The story minigames: each starts, takes the player's input through GameInput, plays its rule and ends in a win
// or a loss that it hands on.
public class StoryMinigameTests : MinigameTest
{
    /// <summary>
    /// Handlers the vent tests add to CurrentWaveType's static OnEnter and OnExit events. They are
    /// kept so Dispose can remove them; a handler left on a static event would keep pressing Move
    /// in later tests.
    /// </summary>
    Action<WaveType, CurrentWaveType> onEnter, onExit;

    public override void Dispose()
    {
        // Removing a handler that was never set is a no-op, so tests that never touch the wave
        // events dispose without error.
        CurrentWaveType.OnEnter -= onEnter;
        CurrentWaveType.OnExit -= onExit;
        base.Dispose();
    }

    /// <summary>
    /// Builds a tagged, positioned body with a 0.5 by 0.5 box collider, either solid or a trigger,
    /// and returns the added component T. Zero gravity keeps the body where it is placed instead of
    /// letting it fall off its grid row.
    /// </summary>
    static T Body<T>(string name, Vector3 at, string tag, bool trigger, Transform parent) where T : Component
    {
        var go = Inactive(name, parent);
        go.tag = tag;
        go.transform.position = at;
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.5f, 0.5f);
        box.isTrigger = trigger;
        return go.AddComponent<T>();
    }

    // Save Them: a 6 x 3 grid of unit cells with the given walls; the player at its left end, one child two cells
    // on, the enemy at the far end; the enemy takes a child it stays by for a second.
    SaveThem_MiniGame MakeSaveThem(out SaveThem_Child child, out UnityEvent success, out UnityEvent failure, params Vector2Int[] walls)
    {
        // The save begun here is the one whose score and completion lists the tests read at the
        // end.
        NewSave();
        MakeInput("Move", "Select", "Interact", "Pause", "Cancel");
        var root = Inactive("SaveThem");
        MakeSceneEssentials(root.scene.name);
        Add<PauseResume>("Music", root.transform);
        var game = root.AddComponent<SaveThem_MiniGame>();
        // With 1-unit cells, these positions are cell centres: the solid player in cell (0,0), the
        // child trigger in cell (2,0) and the enemy trigger in cell (5,2), the far corner of the 6
        // by 3 grid.
        var player = Body<SpriteRenderer>("Player", new Vector3(0.5f, 0.5f), "Player", false, root.transform);
        var follower = Body<GridPathfindingMovement>("Child", new Vector3(2.5f, 0.5f), "Child", true, root.transform);
        // Fields returns the component it filled, so the out parameter holds the child that the
        // tests later check for pickup and destruction.
        child = Fields(follower.gameObject.AddComponent<SaveThem_Child>(), ("manager", game), ("movement", follower));
        var enemy = Body<GridPathfindingMovement>("Enemy", new Vector3(5.5f, 2.5f), "Enemy", true, root.transform);
        Fields(enemy.gameObject.AddComponent<SaveThem_Enemy>(), ("manager", game), ("childTag", "Child"));
        var bar = Add<Image>("Bar", Inactive("AttackTimer", root.transform).transform);
        var endscreen = Add<MinigameEndscreenControl>("Endscreen", root.transform);
        // The end screen starts hidden; the loss test checks that the game turns it on.
        endscreen.gameObject.SetActive(false);
        Fields(endscreen, ("MyCanvasGroup", endscreen.gameObject.AddComponent<CanvasGroup>()), ("MinigameManager", game));
        var cells = new List<Grid_Cell>();
        // Only wall cells are listed in _Cells, each one its own Grid_Cell marked as a wall at the
        // given column and row.
        foreach (var wall in walls)
        {
            cells.Add(new GameObject("Cell").AddComponent<Grid_Cell>());
            cells[^1].SetCell(wall.x, wall.y);
            cells[^1].ChangeCellType(GridCellType.Wall);
        }
        // _TimeToKill of 1 second is the enemy's stay by a child before taking it. _ScoreNeeded 1
        // with _TotalChildren 1 means one child led out wins.
        Fields(game, ("EndscreenControl", endscreen), ("_GridWidth", 6), ("_GridHeight", 3), ("_GridCellSize", 1f), ("_Cells", cells),
            ("_GridOrigin", new GameObject("GridOrigin")), ("_Player", player.transform), ("_PlayerRb", player.GetComponent<Rigidbody2D>()),
            ("_PlayerSprite", player), ("_MoveSpeed", 200f), ("_ScoreNeeded", 1), ("_Enemy", enemy), ("_AttackTimerBar", bar),
            ("_TimeToKill", 1f), ("_TotalChildren", 1), ("_GameOverPanel", Add<CanvasGroup>("Lost", root.transform)),
            ("_SuccessPanel", Add<CanvasGroup>("Won", root.transform)), ("_Footer", Add<CanvasGroup>("Footer", root.transform)),
            ("_SuccessText", Add<TextMeshProUGUI>("WonText", root.transform)), ("_FailureText", Add<TextMeshProUGUI>("LostText", root.transform)),
            ("_StopMusic", Inactive("StopMusic")), ("_GameSuccess_Event", success = new UnityEvent()),
            ("_GameOver_Event", failure = new UnityEvent()), ("controlsUI", Inactive("Controls")));
        // The root is activated only once every member is filled, so the components start with the
        // complete setup.
        root.SetActive(true);
        // Lets the scene settle for 90 frames before the test begins giving input.
        Host.Frames(90, Dt);
        return game;
    }

    [Fact]
    public void SaveThemIsWonByLeadingTheChildOut()
    {
        // A full wall of cells shuts the enemy in: it finds no path and stays where it is.
        var game = MakeSaveThem(out var child, out var success, out _, new Vector2Int(4, 0), new Vector2Int(4, 1), new Vector2Int(4, 2));
        int won = 0;
        success.AddListener(() => won++);
        // The game waits in NotActive until Select is tapped.
        Assert.Equal(BaseMinigame.MiniGameState.NotActive, game.gameState);
        Tap("Select");
        Assert.Equal(BaseMinigame.MiniGameState.Active, game.gameState);

        // Holding Move right for 30 frames carries the player over the child's cell at column 2,
        // which picks the child up.
        Press("Move", Vector2.right);
        Host.Frames(30, Dt);
        Release("Move");
        Assert.True(child.HasBeenPickedup);
        // Walls in all three rows of column 4 cut the enemy's column 5 off from the rest, so it
        // has not moved from its start.
        Assert.Equal(new Vector3(5.5f, 2.5f), ((Component)Get(game, "_Enemy")).transform.position);
        // Leaving the area with one child held meets _ScoreNeeded, so the state turns to Success
        // and the success event fires once.
        game.ExitArea();
        Host.Frames(5, Dt);
        Assert.Equal(BaseMinigame.MiniGameState.Success, game.gameState);
        Assert.Equal(1, won);
        Assert.True(BaseMinigame.getHasWon());

        // The end screen fades in; interact leaves the minigame, its score kept.
        Host.Frames(130, Dt);
        // Interact on the shown end screen leaves the minigame, and the save values below are read
        // after that.
        Press("Interact");
        // The score of one saved child is kept in GlobalSave, while the isSaveThemBeaten flag
        // stays 0 after this run.
        Assert.Equal(1, GlobalSave.Current.GetInt("SaveThemCurrentScore", 0));
        Assert.Equal(0, GlobalSave.Current.GetInt("isSaveThemBeaten", 0));
        // The minigame's identifier is added to both the completed tasks and the completed events.
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
    }

    [Fact]
    public void SaveThemIsLostWhenTheEnemyGoesAroundTheWallAndTakesTheChild()
    {
        // Only rows 0 and 1 of column 4 are walls, so row 2 is the one gap the enemy can use to
        // get around.
        var game = MakeSaveThem(out var child, out var success, out var failure, new Vector2Int(4, 0), new Vector2Int(4, 1));
        int lost = 0, won = 0;
        failure.AddListener(() => lost++);
        success.AddListener(() => won++);
        Tap("Select");
        Press("Move", Vector2.right);
        Host.Frames(30, Dt);
        Release("Move");
        Assert.True(child.HasBeenPickedup);

        var enemy = ((Component)Get(game, "_Enemy")).transform;
        float highest = 0f;
        // Runs at most 300 frames, stopping as soon as the game leaves Active. It records the
        // enemy's highest y and fails if the enemy's position ever falls inside the two wall
        // cells, x between 4 and 5 and y below 2.
        for (int i = 0; i < 300 && game.gameState == BaseMinigame.MiniGameState.Active; i++)
        {
            Host.Frame(Dt);
            highest = Mathf.Max(highest, enemy.position.y);
            Assert.False(enemy.position.x > 4f && enemy.position.x < 5f && enemy.position.y < 2f, "the enemy walked into a wall");
        }
        // Two extra frames let the loss finish before the state and events are checked.
        Host.Frames(2, Dt);

        // The gap is row 2, with y between 2 and 3, so the enemy's path must have reached above 2.
        Assert.True(highest > 2f);
        Assert.Equal(BaseMinigame.MiniGameState.Failure, game.gameState);
        // Unity's overloaded equality makes a destroyed child compare equal to null, which is how
        // being taken shows here.
        Assert.True(child == null);
        Assert.Equal((1, 0), (lost, won));
        Assert.False(BaseMinigame.getHasWon());
    }

    [Fact]
    public void ATakenChildIsOutOfTheEnemysReachAndLeavingWithoutEnoughChildrenIsALoss()
    {
        var game = MakeSaveThem(out var child, out _, out var failure, new Vector2Int(4, 0), new Vector2Int(4, 1));
        // With two children in total, losing one does not end the run on its own; the loss waits
        // for the exit.
        Fields(game, ("_TotalChildren", 2));   // another child is still out on the grid
        int lost = 0;
        failure.AddListener(() => lost++);
        Tap("Select");
        Press("Move", Vector2.right);
        Host.Frames(30, Dt);
        Release("Move");
        // Waits up to 300 frames for the enemy to take and destroy the child.
        for (int i = 0; i < 300 && child != null; i++)
            Host.Frame(Dt);
        // The game stays Active even though no child is left in reach and the held child is gone.
        Host.Frames(120, Dt);       // the enemy stays by the player, no child in its reach
        Assert.True(child == null);
        Assert.Equal(0, (int)Get(game, "_ChildrenInRange"));
        Assert.Equal(BaseMinigame.MiniGameState.Active, game.gameState);

        // Leaving with no child saved is below _ScoreNeeded 1, so the game fails, fires failure
        // once and shows the end screen.
        game.ExitArea();
        Host.Frames(5, Dt);
        Assert.Equal(BaseMinigame.MiniGameState.Failure, game.gameState);
        Assert.Equal(1, lost);
        Assert.True(((Component)Get(game, "EndscreenControl")).gameObject.activeSelf);
    }

    // The vent hiding game: a heart monitor whose wave scrolls past the heart at 100 units a second, a 50-wide
    // bend (peak or valley) after each 50-wide flat; Bonnie passes once; two mistakes are allowed.
    void MakeVentGame(out VentHidingMinigame vent, out GoalManager goal, out HidingGameTiming timing, out UnityEvent won, out UnityEvent lost)
    {
        MakeInput("Move");
        // Builds one 50-wide wave segment prefab whose default points rise from (0,0) to (25,1)
        // and back to (50,0). Only peaks and valleys get a CurrentWaveType and a trigger box. The
        // box is offset 25 and sized 50 by 1000, so it covers the segment's full width and any
        // height the heart can be at. The flat segment has neither, so it raises no wave events.
        WaveBitSettings Bit(string name, WaveType? bend)
        {
            var go = Host.Prefab(name, typeof(RectTransform));
            var bit = go.AddComponent<WaveBitSettings>();
            bit.LineRenderer = go.AddComponent<UnityEngine.UI.Extensions.UILineRenderer>();
            bit.MyTransform = (RectTransform)go.transform;
            bit.Movement = Fields(go.AddComponent<WaveMover>(), ("Bit", bit));
            Fields(bit, ("DefaultPoints", new[] { new Vector2(0f, 0f), new Vector2(25f, 1f), new Vector2(50f, 0f) }));
            if (bend.HasValue)
            {
                bit.BendType = Fields(go.AddComponent<CurrentWaveType>(), ("m_type", bend.Value));
                var box = go.AddComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.offset = new Vector2(25f, 0f);
                box.size = new Vector2(50f, 1000f);
            }
            return bit;
        }

        var root = Inactive("VentGame");
        var spawner = Add<WaveSpawner>("Wave", root.transform);
        spawner.PeaksParent = Inactive("Peaks", spawner.transform);
        spawner.ValleysParent = Inactive("Valleys", spawner.transform);
        Fields(spawner, ("FlatPrefab", Bit("Flat", null)), ("PeakPrefab", Bit("Peak", WaveType.PEAK)), ("ValleyPrefab", Bit("Valley", WaveType.VALLEY)));
        var waves = spawner.gameObject.AddComponent<WaveManager>();
        waves.Spawner = spawner;

        // The heart is tagged Player and given a gravity-free body and a 10 by 10 collider, so it
        // can overlap the bend triggers as they scroll past.
        var move = Add<DiscreteHeartMovement>("Heart", root.transform);
        move.tag = "Player";
        move.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
        move.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(10f, 10f);
        var feedback = Add<FeedbackEffects>("Feedback", root.transform);
        // Three heart sprites, one per health step. The failure test expects the last, named
        // broken, after the mistake limit is passed.
        Fields(feedback, ("Manager", waves), ("HeartRenderer", feedback.gameObject.AddComponent<Image>()),
            ("HeartHealthSprites", new[] { new Sprite { name = "whole" }, new Sprite { name = "cracked" }, new Sprite { name = "broken" } }),
            ("HeartbeatSfx", feedback.gameObject.AddComponent<AudioSource>()));
        Fields(move, ("Graphics", feedback), ("WaveManager", waves));

        vent = Add<VentHidingMinigame>("Mechanic", root.transform);
        goal = Fields(vent.gameObject.AddComponent<GoalManager>(), ("HeartMove", move), ("Graphics", feedback), ("VentGameManager", vent), ("onMistake", new UnityEvent()));
        // DifficultySettings is a non-public nested type, so the three-level array and each
        // element are made through reflection. All three levels are the same: 2 mistakes allowed,
        // wave speed starting at 100 and capped at 200, flat length factor 1, and exactly one
        // iteration.
        var levels = Array.CreateInstance(typeof(VentHidingMinigame).GetNestedType("DifficultySettings", BindingFlags.NonPublic), 3);
        for (int i = 0; i < 3; i++)
            levels.SetValue(New(levels.GetType().GetElementType(), ("MaxMistakes", 2), ("MaxWaveSpeed", 200f), ("StartingWaveSpeed", 100f),
                ("flatWaveLengthFactor", 1f), ("NumberIterationsRange", new IntRange(1, 1))), i);
        // Bonnie's pass is an AlternatingAnimation between two inactive left and right objects
        // with no VFX players.
        timing = Add<HidingGameTiming>("Timing", root.transform);
        var bonnie = Fields(timing.gameObject.AddComponent<AlternatingAnimation>(), ("_leftAnimation", Inactive("BonnieLeft")),
            ("_rightAnimation", Inactive("BonnieRight")), ("VfxPlayers", new VFXPlayer[0]));
        Fields(vent, ("DifficultyLevels", levels), ("HeartMovement", move), ("Goal", goal), ("Feedback", feedback), ("WaveControl", waves),
            ("Timing", timing), ("GameObjectsUsed", new List<GameObject>()), ("ComponentsUsed", new List<MonoBehaviour>()));
        // The housekeeping's failed and win events are handed out as lost and won, so the tests
        // count the game's final result through them.
        var house = root.AddComponent<HidingGameHousekeeping>();
        house.OnMinigameStart = new UnityEvent();
        house.OnMinigameFailed = lost = new UnityEvent();
        house.OnMinigameWin = won = new UnityEvent();
        Fields(house, ("HideMechanic", vent), ("AnimationTiming", timing));
        // An empty speed option list leaves the timing with no speed choices to pick from.
        Fields(timing, ("Animations", bonnie), ("GameMechanic", vent), ("GameController", house),
            ("Speeds", New(typeof(HidingGameTiming.PossibleSpeeds), ("Options", new HidingGameTiming.PossibleSpeeds.SpeedChance[0]))));
        root.SetActive(true);
    }

    [Fact]
    public void VentHeartMonitorIsWonByFollowingEveryBend()
    {
        MakeVentGame(out var vent, out var goal, out var timing, out var won, out var lost);
        int bends = 0, wins = 0, losses = 0;
        won.AddListener(() => wins++);
        lost.AddListener(() => losses++);
        // Pressing up on a peak and down on a valley while the heart is inside each bend, and
        // releasing on exit, follows the wave exactly.
        CurrentWaveType.OnEnter += onEnter = (type, wave) => { bends++; Press("Move", type == WaveType.PEAK ? Vector2.up : Vector2.down); };
        CurrentWaveType.OnExit += onExit = (type, wave) => Release("Move");

        // After 300 frames Bonnie is on screen. Ending her animation by hand lets the game finish
        // within the next 120 frames.
        Host.Frames(300, Dt);
        Assert.True(timing.IsBonnieOnScreen);
        timing.OnAnimationEnd();
        Host.Frames(120, Dt);

        Assert.True(bends >= 4);
        Assert.Equal((1, 0), (wins, losses));
        // Following every bend leaves the goal's mistake count at zero.
        Assert.Equal(0, (int)Get(goal, "currentMistakes"));
        Assert.False(vent.HasFailed);
    }

    [Fact]
    public void VentHeartMonitorCountsOneMistakePerWrongBendAfterTheGraceAndFailsPastTheLimit()
    {
        MakeVentGame(out var vent, out var goal, out _, out var won, out var lost);
        int wins = 0, losses = 0;
        won.AddListener(() => wins++);
        lost.AddListener(() => losses++);
        CurrentWaveType bend = null;
        var mistakes = new List<CurrentWaveType>();
        ((UnityEvent)Get(goal, "onMistake")).AddListener(() => mistakes.Add(bend));
        // Pressing against each bend, down on a peak and up on a valley, makes every bend a wrong
        // one.
        CurrentWaveType.OnEnter += onEnter = (type, wave) => { bend = wave; Press("Move", type == WaveType.PEAK ? Vector2.down : Vector2.up); };
        CurrentWaveType.OnExit += onExit = (type, wave) => Release("Move");

        // After 170 frames a bend has already been entered but no mistake counted yet, which is
        // the grace at the start.
        Host.Frames(170, Dt);
        Assert.NotNull(bend);
        Assert.Empty(mistakes);
        // Runs until the loss fires, at most 600 frames.
        for (int i = 0; i < 600 && losses == 0; i++)
            Host.Frame(Dt);

        Assert.True(vent.HasFailed);
        Assert.Equal((0, 1), (wins, losses));
        // Three mistakes on three different bends: one per wrong bend. The third passes
        // MaxMistakes 2 and fails the game.
        Assert.Equal(3, new HashSet<CurrentWaveType>(mistakes).Count);
        Assert.Equal(3, mistakes.Count);
        // By the failure the scroll speed has risen from the starting 100 to 130, still under the
        // 200 cap.
        Assert.Equal(130f, Object.FindObjectOfType<WaveManager>().scrollSpeed);
        Assert.Equal("broken", ((Image)Get(Get(goal, "Graphics"), "HeartRenderer")).sprite.name);
    }

    // The heartbeat hiding game: white and black hearts (three in four white) fly 300 units to the catcher; south
    // catches the first heart in range. It lasts 6 seconds and allows two misses; the hiding spot takes its result.
    HeartbeatMinigameScript MakeHeartbeatGame(out HeartCatcher catcher, out UnityEvent spotSafe, out UnityEvent spotFound)
    {
        MakeInput("MinigameRSouth");
        var root = Inactive("HeartbeatGame");
        var game = root.AddComponent<HeartbeatMinigameScript>();
        catcher = Add<HeartCatcher>("Catcher", root.transform);
        var holder = Inactive("Hearts", root.transform).transform;
        var composer = Add<HeartbeatComposer>("Composer", root.transform);
        var generator = Add<HeartGenerator>("Generator", root.transform);
        // The generator sits 300 units left of the catcher, and hearts spawn from its own
        // transform, so each heart crosses that distance at HeartSpeed 100.
        generator.transform.position = new Vector3(-300f, 0f);
        var black = Host.Prefab("BlackHeart", typeof(Heart));
        black.GetComponent<Heart>().isBadHeart = true;
        // Chances of 3 for white and 1 for black give three white hearts in four on average.
        Fields(generator, ("AssignedCatcher", catcher), ("Spawn", generator.transform), ("HeartContainer", holder), ("HeartSpeed", 100f),
            ("HeartPrefabs", new[] { new HeartGenerator.HeartSpawnInfo { Prefab = Host.Prefab("WhiteHeart", typeof(Heart)), Chance = 3f },
                new HeartGenerator.HeartSpawnInfo { Prefab = black, Chance = 1f } }));
        composer.HeartFactories = new[] { generator };

        game.Duration = new LazyMagic.LazyClasses.Timer(6f);
        game.OnMinigameStart = new UnityEvent();
        // Starting the minigame starts the composer, and the south button makes the catcher take
        // the first heart in its range.
        game.OnMinigameStart.AddListener(composer.StartComposing);
        game.OnMinigameWin = new UnityEvent();
        game.OnMinigameFailed = new UnityEvent();
        game.OnButtonSouthEvent = new UnityEvent();
        game.OnButtonSouthEvent.AddListener(catcher.CaptureFirstHeart);
        var fade = Add<BackgroundFade>("Fade", root.transform);
        Fields(fade, ("image", fade.gameObject.AddComponent<RawImage>()));
        Fields(game, ("Composer", composer), ("HeartHolder", holder), ("PassiveHeartSound", new MixedAudioClip()), ("backgroundFade", fade),
            ("currentCamera", new GameObject("Camera").AddComponent<Camera>()), ("cameraShake", root.AddComponent<CameraShake>()));

        // The hiding spot listens after the root is active and before StartMinigame, so it hears
        // the result of the run and turns it into spotSafe or spotFound.
        var spot = Fields(new GameObject("HidingSpot").AddComponent<HidingMinigameUtility>(), ("OnSuccessEvent", spotSafe = new UnityEvent()),
            ("OnFailureEvent", spotFound = new UnityEvent()));
        root.SetActive(true);
        spot.HookListener();
        game.StartMinigame();
        return game;
    }

    [Fact]
    public void HeartbeatHidingIsWonByCatchingOnlyTheWhiteHearts()
    {
        var save = NewSave();
        var game = MakeHeartbeatGame(out var catcher, out var safe, out var found);
        int wins = 0, losses = 0, catches = 0;
        safe.AddListener(() => wins++);
        found.AddListener(() => losses++);
        // Presses south only when the first heart in range is white and inside the catcher.
        // CaptureFirstHeart always takes the front heart, so pressing while a black heart leads
        // would catch it.
        for (int i = 0; i < 480; i++)
        {
            Host.Frame(Dt);
            if (catcher.HeartsInRange.Count > 0 && !catcher.HeartsInRange[0].isBadHeart && catcher.HeartsInRange[0].withinCatcherRange)
            {
                catches++;
                Press("MinigameRSouth");
                Release("MinigameRSouth");
            }
        }

        Assert.True(catches > 0);
        Assert.Equal(0, game.TotalMisses);
        Assert.Equal((1, 0), (wins, losses));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, save.TasksCompleted);
    }

    [Fact]
    public void HeartbeatHidingIsLostAtTheSecondMissedHeartBeforeTheTimeIsUp()
    {
        var save = NewSave();
        var game = MakeHeartbeatGame(out _, out var safe, out var found);
        int wins = 0, losses = 0;
        safe.AddListener(() => wins++);
        found.AddListener(() => losses++);
        // With no input every heart is missed; the loop stops at the loss or after 480 frames.
        for (int i = 0; i < 480 && losses == 0; i++)
            Host.Frame(Dt);

        Assert.Equal((0, 1), (wins, losses));
        Assert.Equal(2, game.TotalMisses);
        // The second miss ends the game before the 6-second timer runs out.
        Assert.True(game.Duration.elapsedSeconds < 6f);
        // A loss still marks the event as completed but not the task.
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, save.EventsCompleted);
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, save.TasksCompleted);
    }

    // Atari Starvation: the grey girl has 10 seconds of food out of 20; a key lies two units to her right, a meal and
    // a mob off in the distance.
    StarvationMain MakeStarvation(out TargetProximityTrigger food, out TargetProximityTrigger mob)
    {
        NewSave();
        MakeSceneEssentials("StarvationWin", "StarvationLose");
        MakeInput("Move");
        // The girl starts with 10 life points out of a possible 20.
        SingletonSO<AtariStarvationSettingScriptable>.Instance.StartingLifePoints = 10f;
        SingletonSO<AtariStarvationSettingScriptable>.Instance.MaxLifePoints = 20f;
        var root = Inactive("Starvation");
        var game = root.AddComponent<StarvationMain>();
        var girl = Inactive("GreyGirl", root.transform);
        // The girl uses a 3D Rigidbody with gravity off, unlike the 2D bodies of the other games.
        girl.AddComponent<Rigidbody>().useGravity = false;
        girl.AddComponent<CustomAnimator>();
        Fields(game, ("GreyGirlObject", girl), ("FoodLabel", girl.AddComponent<TextMeshProUGUI>()), ("StrFood", "Food"), ("LevelHolder", Inactive("Level", root.transform)),
            ("CinematicWin", "StarvationWin"), ("CinematicLose", "StarvationLose"), ("GreyGirlIdleAnim", "Idle"), ("GreyGirlMoveAnim", "Walk"));
        // key and meal start as null because the proximity callbacks below capture them before the
        // components exist. The lambdas read the variables only when they fire, which is after
        // they are assigned.
        StarvationKey key = null;
        StarvationFood meal = null;
        // The key trigger is 2 units to the girl's right. The food is 5 units ahead and the mob's
        // trigger 5 units behind, both out of reach at the start.
        var keyTrigger = Proximity("Key", root.transform, new Vector3(2f, 0f), null, () => key.OnPickup());
        key = Fields(keyTrigger.gameObject.AddComponent<StarvationKey>(), ("PickupProximity", keyTrigger));
        food = Proximity("Food", root.transform, new Vector3(0f, 0f, 5f), null, () => meal.OnPickup());
        meal = Fields(food.gameObject.AddComponent<StarvationFood>(), ("PickupProximity", food));
        var mobAt = Add<StarvationMob>("Mob", root.transform);
        // The mob's trigger calls MobIsInRange on enter and MobsIsOutOfRange on exit, which is
        // what moves ActiveMobsWithinRange.
        mob = Proximity("Laugh", root.transform, new Vector3(0f, 0f, -5f), null, mobAt.MobIsInRange, mobAt.MobsIsOutOfRange);
        Fields(mobAt, ("Agent", mobAt.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>()), ("LaughTrigger", mob), ("FollowTrigger", mob));
        root.SetActive(true);
        Host.Frame(Dt);
        // Play begins only after one frame of startup and SetIsReady(true).
        game.SetIsReady(true);
        return game;
    }

    [Fact]
    public void StarvationIsWonByWalkingToTheKey()
    {
        MakeStarvation(out _, out _);
        // Walking right for 120 frames reaches the key 2 units away, which completes the task. The
        // win scene loads within 90 more frames.
        Press("Move", Vector2.right);
        Host.Frames(120, Dt);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Host.Frames(90, Dt);
        Assert.True(IsLoaded("StarvationWin"));
        Assert.False(IsLoaded("StarvationLose"));
    }

    [Fact]
    public void StarvationIsLostWhenTheFoodRunsOutSoonerWithAMobLaughingAndLaterWithFoodEaten()
    {
        var game = MakeStarvation(out var food, out var mob);
        // MobLifeDrainAdditionalPercent 1 makes a mob in range drain an extra second of food for
        // each second.
        SingletonSO<AtariStarvationSettingScriptable>.Instance.MobLifeDrainAdditionalPercent = 1f;
        var level = (GameObject)Get(game, "LevelHolder");
        Host.Frames(60, Dt);
        // The mob's trigger is moved onto the girl for 60 frames, then moved away as the food is
        // moved onto her to be eaten.
        mob.transform.position = Vector3.zero;
        Host.Frames(60, Dt);
        Assert.Equal(1, game.ActiveMobsWithinRange);
        mob.transform.position = new Vector3(0f, 0f, -5f);
        food.transform.position = Vector3.zero;
        // The count starts at 120 to include the two 60-frame waits already run. The loop ends
        // when LevelHolder is turned off at the loss, capped at 1200 frames.
        int frames = 120;
        for (; level.activeSelf && frames < 1200; frames++)
            Host.Frame(Dt);

        // 10 s of food and 2 s more from the meal, the laughing mob's second eating two: it runs out after 11 s.
        Assert.Equal(0, game.ActiveMobsWithinRange);
        // The 650 to 670 window brackets the 11 seconds given above, counted from the first frame.
        Assert.InRange(frames, 650, 670);
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Host.Frames(70, Dt);
        Assert.True(IsLoaded("StarvationLose"));
        Assert.False(IsLoaded("StarvationWin"));
    }

    // Lorvetia Decapitation: the grey girl steps half a block a press; a wall stands just west of her, the goal five
    // steps north; a spike flies across her row every second from three units off and hits within 0.4.
    DecapitationMain MakeDecapitation(out GameObject girl)
    {
        NewSave();
        MakeSceneEssentials("DecapitationWin", "DecapitationLose");
        MakeInput("MinigameLNorth", "MinigameLWest");
        var root = Inactive("Decapitation");
        var game = root.AddComponent<DecapitationMain>();
        girl = Inactive("GreyGirl", root.transform);
        var wall = Inactive("Wall", root.transform);
        // The wall is 0.1 wide and centred at x -0.15, so it spans -0.2 to -0.1, just west of the
        // girl at the origin.
        wall.layer = LayerMask.NameToLayer("Obstacle");
        wall.transform.position = new Vector3(-0.15f, 0f);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 1f);
        Fields(game, ("GreyGirlObject", girl), ("LivesLabel", girl.AddComponent<TextMeshProUGUI>()), ("StrLives", "Lives"),
            ("CinematicWin", "DecapitationWin"), ("CinematicLose", "DecapitationLose"));
        // The goal is five steps north at y 0.4, so each step is 0.08. The trigger's MaxDistance
        // of 0.05 fires only once she stands on it.
        Proximity("Goal", root.transform, new Vector3(0f, 0.4f), girl.transform, game.ReachedTheEnd).MaxDistance = 0.05f;

        // Respawning puts the girl's transform back. The loss test sees her at the origin after
        // each hit.
        var respawn = Fields(Add<RespawnTarget>("Spawner", root.transform), ("trans", girl.transform));
        respawn.OnRespawn = new UnityEvent();
        var spike = Host.Prefab("Spike", typeof(DecapitationSpike)).GetComponent<DecapitationSpike>();
        // A spike hits when it comes within 0.4 of its target and then calls PlayerHit.
        var hit = spike.gameObject.AddComponent<TargetProximityTrigger>();
        hit.MaxDistance = 0.4f;
        hit.onTriggerEnter = new UnityEvent();
        hit.onTriggerEnter.AddListener(spike.PlayerHit);
        var spikes = Add<SpikeSpawner>("Spikes", root.transform);
        spikes.Respawner = respawn;
        var from = Inactive("Spawn Position", spikes.transform).transform;
        var to = Inactive("End Position", spikes.transform).transform;
        // Spikes fly along y 0 from x -3 to 3, across the girl's starting row.
        from.position = new Vector3(-3f, 0f);
        to.position = new Vector3(3f, 0f);
        Fields(spikes, ("SpikePrefab", spike.gameObject), ("SpawnPosition", from), ("EndPosition", to), ("SpikeParent", spikes.transform));
        root.SetActive(true);
        Host.Frame(Dt);
        return game;
    }

    [Fact]
    public void DecapitationIsWonBySteppingToTheGoalAndAWallStopsTheGirl()
    {
        MakeDecapitation(out var girl);
        for (int i = 0; i < 3; i++)
            Tap("MinigameLWest");
        // Three west presses leave her between -0.04 and 0, held by the wall.
        Assert.InRange(girl.transform.position.x, -0.04f, 0f);

        for (int i = 0; i < 5; i++)
            Tap("MinigameLNorth");
        // Five north presses at 0.08 each reach y 0.4 to three decimals, and the win scene loads
        // within 70 frames.
        Assert.Equal(0.4f, girl.transform.position.y, 3);
        Host.Frames(70, Dt);
        Assert.True(IsLoaded("DecapitationWin"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    [Fact]
    public void DecapitationIsLostAtTheThirdSpikeEachHitSendingTheGirlBackAndClearingTheSpikes()
    {
        var game = MakeDecapitation(out var girl);
        var label = (TMP_Text)Get(game, "LivesLabel");
        var spikes = Object.FindObjectOfType<SpikeSpawner>().transform;
        // One step north leaves her at y 0.08, still within the spike's 0.4 reach of its row.
        Tap("MinigameLNorth");
        int frames = 0;
        // The frame counter is shared by both waits: up to 600 frames for the first hit, then up
        // to 1200 in total for the lose scene.
        while (label.text != "Lives: 2" && frames++ < 600)
            Host.Frame(Dt);
        Assert.Equal(Vector3.zero, girl.transform.position);
        Host.Frame(Dt);
        // The spawn and end position markers are the spawner's only other children. A count of 2
        // means every spike instance was cleared by the hit.
        Assert.Equal(2, spikes.childCount);

        while (!IsLoaded("DecapitationLose") && frames++ < 1200)
            Host.Frame(Dt);
        Assert.Equal("Lives: 0", label.text);
        Assert.False(IsLoaded("DecapitationWin"));
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    /// <summary>
    /// Maps a digit to its key position. Digits 1 to 9 fill three columns left to right and rows
    /// downward from y 0; for example 5 is at (1,-1) and 9 at (2,-2). Digit 0 is at (1,-3), right
    /// under 8 at (1,-2).
    /// </summary>
    static Vector3 KeyAt(int number) => number == 0 ? new Vector3(1f, -3f) : new Vector3((number - 1) % 3, -((number - 1) / 3));

    // The phone: a keypad (1 2 3 / 4 5 6 / 7 8 9 / 0 under 8) whose highlight moves between neighbours; two rounds
    // show two numbers, then three, and the player dials them back. The game's achievements hold Quick Memory.
    PhoneMinigame MakePhone(out UnityEvent firstMiss)
    {
        NewSave();
        MakeSceneEssentials("PhoneDone");
        MakeInput("Move", "Select");
        // OverrideRoom names PhoneDone as the room to go to, and that scene is what the tests
        // expect loaded at the end.
        BaseMinigame.OverrideRoom = "PhoneDone";

        var root = Inactive("Phone");
        var game = root.AddComponent<PhoneMinigame>();
        var buttons = new List<GameObject>();
        var glows = new SpriteRenderer[10];
        for (int n = 0; n < 10; n++)
        {
            buttons.Add(Add<NeighborNode>(n.ToString(), root.transform).gameObject);
            buttons[n].transform.position = KeyAt(n);
            glows[n] = Add<SpriteRenderer>("Glow", root.transform);
        }
        // Neighbours are the keys one unit away in each direction, matched by exact position. Find
        // returns null where there is no key, so 0 has only a top neighbour (8), and 7 has no
        // bottom one.
        foreach (var button in buttons)
        {
            GameObject At(Vector3 step) => buttons.Find(b => b.transform.position == button.transform.position + step);
            button.GetComponent<NeighborNode>().neighbors = new NeighborNode.Neighbors { Top = At(Vector3.up), Bottom = At(Vector3.down), Left = At(Vector3.left), Right = At(Vector3.right) };
        }
        // Each round gets three digit fields, enough for the longer three-digit round.
        var fields = new List<PhoneMinigame.InputFieldsWrap>();
        for (int round = 0; round < 2; round++)
        {
            fields.Add(new PhoneMinigame.InputFieldsWrap { InputField = new List<GameObject>() });
            for (int i = 0; i < 3; i++)
                fields[round].InputField.Add(Add<TextMeshProUGUI>("Digit", root.transform).gameObject);
        }
        var outside = Inactive("Outside", root.transform).transform;
        outside.position = new Vector3(10f, 10f);
        // CombinationsData counts 2 and 3 are the digits shown in the first and second rounds.
        Fields(game, ("ImageTimer", Add<Image>("Timer", root.transform)), ("DialButtons", buttons), ("StagedInputFields", fields),
            ("ButtonEmissionRenderer", root.AddComponent<SpriteRenderer>()), ("ButtonPanelEmissives", glows), ("MaskSelector", Inactive("Selector", root.transform).transform),
            ("OutsidePoint", outside), ("DialSFXs", new MixedAudioPlayer[10]), ("AnimatedButton", root.AddComponent<VFXPlayer>()), ("AssignedFrame", new int[10]),
            ("CombinationsData", new[] { new PhoneMinigame.CombinationData { CombinationsCount = 2 }, new PhoneMinigame.CombinationData { CombinationsCount = 3 } }),
            ("CombinationsEvents", new PhoneMinigame.CombinationEvent[0]), ("OnFirstAttemptConsumed", firstMiss = new UnityEvent()));
        root.SetActive(true);
        Host.Frame(Dt);
        return game;
    }

    // The player watches the highlight blink the round's numbers while the keypad glows magenta.
    static List<int> WatchNumbers(PhoneMinigame game)
    {
        var shown = new List<int>();
        var glow = (SpriteRenderer)Get(game, "ButtonEmissionRenderer");
        var selector = (Transform)Get(game, "MaskSelector");
        var outside = ((Transform)Get(game, "OutsidePoint")).position;
        bool wasOutside = true, showing = false;
        // Runs until the glow has turned magenta and then stopped being magenta, at most 1200
        // frames.
        for (int i = 0; i < 1200 && (!showing || glow.color == Color.magenta); i++)
        {
            Host.Frame(Dt);
            showing |= glow.color == Color.magenta;
            // A number is recorded only when the highlight arrives on a key from the outside
            // point. A blink shown over several frames counts once, and a repeated digit counts
            // once per blink.
            if (showing && wasOutside && selector.position != outside)
                shown.Add(FindKey(selector.position));
            wasOutside = selector.position == outside;
        }
        // 70 frames let the game hand control back before the player starts dialling.
        Host.Frames(70, Dt);
        return shown;
    }

    /// <summary>
    /// Returns the digit whose key sits exactly at the position, or -1 if none does.
    /// </summary>
    static int FindKey(Vector3 at)
    {
        for (int n = 0; n < 10; n++)
            if (KeyAt(n) == at) return n;
        return -1;
    }

    // Moves the highlight key by key to the number (up first from 0, across on the rows), then presses it.
    void Dial(PhoneMinigame game, int number)
    {
        var selector = (Transform)Get(game, "MaskSelector");
        while (selector.position != KeyAt(number))
        {
            Vector3 at = selector.position, delta = KeyAt(number) - at;
            // Moves one key at a time. From 0's row it goes up first, since 0 has no side
            // neighbours. Elsewhere it moves across while the columns differ, then up or down.
            // From 0 to 3: up to 8, right to 9, then up twice. From 7 to 0: right to 8, then down.
            Tap("Move", at.y == -3f && delta.y > 0 ? Vector2.up
                : Mathf.Abs(delta.x) > 0.5f && at.y > -3f ? new Vector2(Mathf.Sign(delta.x), 0f) : new Vector2(0f, Mathf.Sign(delta.y)));
        }
        // Selecting and waiting one frame enters the digit before the next one is dialled.
        Press("Select");
        Release("Select");
        Host.Frame(Dt);
    }

    // Each round, two numbers then three, watched and dialled back.
    void DialBackEachRound(PhoneMinigame game)
    {
        foreach (int digits in new[] { 2, 3 })
        {
            var shown = WatchNumbers(game);
            // The first round must show exactly 2 numbers and the second exactly 3.
            Assert.Equal(digits, shown.Count);
            shown.ForEach(number => Dial(game, number));
        }
    }

    [Fact]
    public void PhoneIsWonByDialingBackEachRoundsNumbersAndAFlawlessRunIsAQuickMemory()
    {
        var game = MakePhone(out var firstMiss);
        int misses = 0;
        firstMiss.AddListener(() => misses++);
        DialBackEachRound(game);
        // 150 frames let the game finish and load PhoneDone.
        Host.Frames(150, Dt);

        Assert.Equal(0, misses);
        Assert.True(IsLoaded("PhoneDone"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Assert.True(AchievementManager.HasAchievement("Quick Memory"));
    }

    [Fact]
    public void PhoneWrongNumberCostsAnAttemptWithAJumpscareAndTheRoundIsShownAgain()
    {
        var game = MakePhone(out var firstMiss);
        int misses = 0;
        firstMiss.AddListener(() => misses++);
        var shown = WatchNumbers(game);
        Dial(game, shown[0]);
        // Adding one modulo 10 always gives a digit other than the one shown, so this second entry
        // is wrong; 9 becomes 0.
        Dial(game, (shown[1] + 1) % 10);
        Host.Frames(120, Dt);
        Assert.Equal(1, misses);

        // Ending the jumpscare by hand shows the first round again, so dialling back restarts from
        // the two-number round.
        game.OnJumpscareDone();
        DialBackEachRound(game);
        Host.Frames(150, Dt);

        // One miss in the run keeps the game from awarding Quick Memory, though the run still
        // completes and loads PhoneDone.
        Assert.Equal(1, misses);
        Assert.True(IsLoaded("PhoneDone"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Assert.False(AchievementManager.HasAchievement("Quick Memory"));
    }
}
