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
public class StoryMinigameTests : GameTest
{
    readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
    Action<WaveType, CurrentWaveType> onEnter, onExit;

    // The same draws each run: the minigames' random choices (bend kinds, heart colours, orders) repeat. No
    // minigame has queued a scene to go on to.
    public StoryMinigameTests()
    {
        UnityEngine.Random.InitState(SEED);
        BaseMinigame.QueuedCinematics = BaseMinigame.OverrideRoom = string.Empty;
    }
    const int SEED = 1;

    public override void Dispose()
    {
        GameLoader.GameSaves.Clear();
        CurrentWaveType.OnEnter -= onEnter;
        CurrentWaveType.OnExit -= onExit;
        base.Dispose();
    }

    // A value of a type that the scene holds serialized, its fields given by name.
    static object Serialized(Type type, params (string field, object value)[] fields)
    {
        object value = Activator.CreateInstance(type, true);
        foreach (var (field, v) in fields)
            type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(value, v);
        return value;
    }

    // The game's input dispatcher over an actions asset with the named actions (Move is a 2D value).
    void MakeInput(params string[] names)
    {
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("Player");
        foreach (string name in names)
            actions[name] = map.AddAction(name, name == "Move" ? InputActionType.Value : InputActionType.Button);
        var go = new GameObject("GameInput");
        go.AddComponent<PlayerInput>().actions = asset;
        go.AddComponent<GameInput>();
    }

    static GameSave NewSave()
    {
        GameLoader.CurrentSaveSlot = 1;
        return GameLoader.GameSaves[1] = new GameSave("test");
    }

    // The essentials every level holds: the pause menu, and the scene fader that takes a finished minigame on to
    // the next scene (the build's scenes are the ones named).
    void MakeSceneEssentials(params string[] scenes)
    {
        Host.SetScenes(null, scenes);
        var essentials = Inactive("SceneEssentials");
        var pause = Inactive("PauseMenu");
        pause.AddComponent<Animator>();
        var menu = pause.AddComponent<PauseMenu>();
        Set(menu, "_PausePanel", new PauseMenu.PausePanelData { panel = Inactive("PausePanel") });
        var tab = Inactive("InventoryTab", pause.transform);
        tab.AddComponent<ButtonPointerEvent>();
        Set(menu, "inventoryTabButton", tab.AddComponent<Button>());
        var fader = Inactive("SceneFader", essentials.transform).AddComponent<SceneFader>();
        Set(fader, "maskTransform", new GameObject("Mask", typeof(RectTransform), typeof(Image)).transform);
        pause.SetActive(true);
        essentials.SetActive(true);
    }

    static bool IsLoaded(string scene) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;

    void Press(string name, object value = null) => InputHost.Press(actions[name], value);
    void Release(string name) => InputHost.Release(actions[name]);

    // Scene objects are built under an inactive root, given their fields, then woken as the scene loads.
    static GameObject Inactive(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        else go.SetActive(false);
        return go;
    }

    static T Body<T>(string name, Vector3 at, string tag, bool trigger) where T : Component
    {
        var go = Inactive(name);
        go.tag = tag;
        go.transform.position = at;
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.5f, 0.5f);
        box.isTrigger = trigger;
        return go.AddComponent<T>();
    }

    // Save Them: a 6 x 3 grid, the player at its left end, a child two cells on, the enemy at the far end.
    SaveThem_MiniGame MakeSaveThem(int scoreNeeded, out GameObject child, out UnityEvent success, out UnityEvent failure, params Vector2Int[] walls)
    {
        NewSave();
        MakeInput("Move", "Select", "Interact", "Pause", "Cancel");
        var root = Inactive("SaveThem");
        MakeSceneEssentials(root.scene.name);
        Inactive("Music", root.transform).AddComponent<PauseResume>();
        var game = root.AddComponent<SaveThem_MiniGame>();
        var origin = new GameObject("GridOrigin");
        var player = Body<SpriteRenderer>("Player", new Vector3(0.5f, 0.5f), "Player", false);
        var childMove = Body<GridPathfindingMovement>("Child", new Vector3(2.5f, 0.5f), "Child", true);
        var saveChild = childMove.gameObject.AddComponent<SaveThem_Child>();
        Set(saveChild, "manager", game);
        Set(saveChild, "movement", childMove);
        var enemy = Body<GridPathfindingMovement>("Enemy", new Vector3(5.5f, 2.5f), "Enemy", true);
        Set(enemy.gameObject.AddComponent<SaveThem_Enemy>(), "manager", game);
        Set(enemy.GetComponent<SaveThem_Enemy>(), "childTag", "Child");
        var bar = new GameObject("AttackBar").AddComponent<Image>();
        bar.transform.SetParent(new GameObject("AttackTimer").transform, false);
        var endscreen = Inactive("Endscreen").AddComponent<MinigameEndscreenControl>();
        Set(endscreen, "MyCanvasGroup", endscreen.gameObject.AddComponent<CanvasGroup>());
        Set(endscreen, "MinigameManager", game);
        success = new UnityEvent();
        failure = new UnityEvent();
        Set(game, "EndscreenControl", endscreen);
        Set(game, "_GridWidth", 6);
        Set(game, "_GridHeight", 3);
        Set(game, "_GridCellSize", 1f);
        Set(game, "_GridOrigin", origin);
        Set(game, "_Player", player.transform);
        Set(game, "_PlayerRb", player.GetComponent<Rigidbody2D>());
        Set(game, "_PlayerSprite", player);
        Set(game, "_MoveSpeed", 200f);
        Set(game, "_ScoreNeeded", scoreNeeded);
        Set(game, "_Enemy", enemy);
        Set(game, "_AttackTimerBar", bar);
        Set(game, "_TimeToKill", 1f);
        Set(game, "_TotalChildren", 1);
        Set(game, "_GameOverPanel", new GameObject("GameOver").AddComponent<CanvasGroup>());
        Set(game, "_SuccessPanel", new GameObject("Success").AddComponent<CanvasGroup>());
        Set(game, "_Footer", new GameObject("Footer").AddComponent<CanvasGroup>());
        Set(game, "_SuccessText", new GameObject("SuccessText").AddComponent<TextMeshProUGUI>());
        Set(game, "_FailureText", new GameObject("FailureText").AddComponent<TextMeshProUGUI>());
        Set(game, "_SuccessMessage", "Saved");
        Set(game, "_FailureMessage", "Lost");
        Set(game, "_StopMusic", Inactive("StopMusic"));
        Set(game, "_GameSuccess_Event", success);
        Set(game, "_GameOver_Event", failure);
        Set(game, "controlsUI", Inactive("Controls"));
        var cells = new List<Grid_Cell>();
        foreach (var wall in walls)
        {
            var cell = new GameObject("Cell").AddComponent<Grid_Cell>();
            cell.SetCell(wall.x, wall.y);
            cell.ChangeCellType(GridCellType.Wall);
            cells.Add(cell);
        }
        Set(game, "_Cells", cells);
        root.SetActive(true);
        player.gameObject.SetActive(true);
        childMove.gameObject.SetActive(true);
        enemy.gameObject.SetActive(true);
        child = childMove.gameObject;
        return game;
    }

    [Fact]
    public void SaveThemIsWonByLeadingTheChildOut()
    {
        // A full wall of cells shuts the enemy in: it finds no path and stays where it is.
        var walls = new[] { new Vector2Int(4, 0), new Vector2Int(4, 1), new Vector2Int(4, 2) };
        var game = MakeSaveThem(1, out var child, out var success, out _, walls);
        int won = 0;
        success.AddListener(() => won++);
        Host.Frames(90, 1f / 60);
        Assert.Equal(BaseMinigame.MiniGameState.NotActive, game.gameState);

        Press("Select");
        Release("Select");
        Assert.Equal(BaseMinigame.MiniGameState.Active, game.gameState);

        Press("Move", Vector2.right);
        Host.Frames(30, 1f / 60);
        Release("Move");
        Assert.True(child.GetComponent<SaveThem_Child>().HasBeenPickedup);
        Assert.Equal(1, (int)Get(game, "_Score"));
        Assert.Equal(new Vector3(5.5f, 2.5f), ((GridPathfindingMovement)Get(game, "_Enemy")).transform.position);

        game.ExitArea();
        Host.Frames(5, 1f / 60);
        Assert.Equal(BaseMinigame.MiniGameState.Success, game.gameState);
        Assert.Equal(1, won);
        Assert.True(BaseMinigame.getHasWon());

        // The end screen fades in; interact leaves the minigame, its score kept.
        Host.Frames(130, 1f / 60);
        Press("Interact");
        Assert.Equal(1, GlobalSave.Current.GetInt("SaveThemCurrentScore", 0));
        Assert.Equal(0, GlobalSave.Current.GetInt("isSaveThemBeaten", 0));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
    }

    [Fact]
    public void SaveThemIsLostWhenTheEnemyGoesAroundTheWallAndTakesTheChild()
    {
        var walls = new[] { new Vector2Int(4, 0), new Vector2Int(4, 1) };
        var game = MakeSaveThem(1, out var child, out var success, out var failure, walls);
        int lost = 0, won = 0;
        failure.AddListener(() => lost++);
        success.AddListener(() => won++);
        Host.Frames(90, 1f / 60);
        Press("Select");
        Press("Move", Vector2.right);
        Host.Frames(30, 1f / 60);
        Release("Move");
        Assert.True(child.GetComponent<SaveThem_Child>().HasBeenPickedup);

        var enemy = ((GridPathfindingMovement)Get(game, "_Enemy")).transform;
        float highest = 0f;
        for (int i = 0; i < 300 && game.gameState == BaseMinigame.MiniGameState.Active; i++)
        {
            Host.Frame(1f / 60);
            highest = Mathf.Max(highest, enemy.position.y);
            Assert.False(enemy.position.x > 4f && enemy.position.x < 5f && enemy.position.y < 2f, "the enemy walked into a wall");
        }

        Assert.True(highest > 2f);
        Assert.Equal(BaseMinigame.MiniGameState.Failure, game.gameState);
        Host.Frames(2, 1f / 60);
        Assert.True(child == null);
        Assert.Equal(0, (int)Get(game, "_Score"));
        Assert.Equal((1, 0), (lost, won));
        Assert.False(BaseMinigame.getHasWon());
    }

    // The vent hiding game: a heart monitor whose wave scrolls past the heart at 100 units a second, a 50-wide
    // bend (peak or valley) after each 50-wide flat; Bonnie passes once; two mistakes are allowed.
    void MakeVentGame(out VentHidingMinigame vent, out GoalManager goal, out HidingGameTiming timing, out WaveManager waves, out UnityEvent won, out UnityEvent lost)
    {
        MakeInput("Move");
        WaveBitSettings Bit(string name, WaveType? bend)
        {
            var go = Host.Prefab(name, typeof(RectTransform));
            var bit = go.AddComponent<WaveBitSettings>();
            Set(bit, "DefaultPoints", new[] { new Vector2(0f, 0f), new Vector2(25f, 1f), new Vector2(50f, 0f) });
            bit.LineRenderer = go.AddComponent<UnityEngine.UI.Extensions.UILineRenderer>();
            bit.MyTransform = (RectTransform)go.transform;
            bit.Movement = go.AddComponent<WaveMover>();
            Set(bit.Movement, "Bit", bit);
            if (bend.HasValue)
            {
                bit.BendType = Set(go.AddComponent<CurrentWaveType>(), "m_type", bend.Value);
                var box = go.AddComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.offset = new Vector2(25f, 0f);
                box.size = new Vector2(50f, 1000f);
            }
            return bit;
        }

        var root = Inactive("VentGame");
        var spawner = Inactive("Wave", root.transform).AddComponent<WaveSpawner>();
        spawner.PeaksParent = Inactive("Peaks", spawner.transform);
        spawner.ValleysParent = Inactive("Valleys", spawner.transform);
        Set(spawner, "FlatPrefab", Bit("Flat", null));
        Set(spawner, "PeakPrefab", Bit("Peak", WaveType.PEAK));
        Set(spawner, "ValleyPrefab", Bit("Valley", WaveType.VALLEY));
        waves = spawner.gameObject.AddComponent<WaveManager>();
        waves.Spawner = spawner;

        var heart = Inactive("Heart", root.transform);
        heart.tag = "Player";
        heart.AddComponent<Rigidbody2D>().gravityScale = 0f;
        heart.AddComponent<BoxCollider2D>().size = new Vector2(10f, 10f);
        var move = heart.AddComponent<DiscreteHeartMovement>();
        var feedback = Inactive("Feedback", root.transform).AddComponent<FeedbackEffects>();
        Set(feedback, "Manager", waves);
        Set(feedback, "HeartRenderer", feedback.gameObject.AddComponent<Image>());
        Set(feedback, "HeartHealthSprites", new[] { new Sprite { name = "whole" }, new Sprite { name = "cracked" }, new Sprite { name = "broken" } });
        Set(feedback, "HeartbeatSfx", feedback.gameObject.AddComponent<AudioSource>());
        Set(move, "Graphics", feedback);
        Set(move, "WaveManager", waves);

        vent = Inactive("Mechanic", root.transform).AddComponent<VentHidingMinigame>();
        goal = vent.gameObject.AddComponent<GoalManager>();
        Set(goal, "HeartMove", move);
        Set(goal, "Graphics", feedback);
        Set(goal, "VentGameManager", vent);
        var levels = Array.CreateInstance(typeof(VentHidingMinigame).GetNestedType("DifficultySettings", BindingFlags.NonPublic), 3);
        for (int i = 0; i < 3; i++)
            levels.SetValue(Serialized(levels.GetType().GetElementType(), ("MaxMistakes", 2), ("MaxWaveSpeed", 200f),
                ("StartingWaveSpeed", 100f), ("flatWaveLengthFactor", 1f), ("NumberIterationsRange", new IntRange(1, 1))), i);
        Set(vent, "DifficultyLevels", levels);
        Set(vent, "HeartMovement", move);
        Set(vent, "Goal", goal);
        Set(vent, "Feedback", feedback);
        Set(vent, "WaveControl", waves);
        Set(vent, "GameObjectsUsed", new List<GameObject>());
        Set(vent, "ComponentsUsed", new List<MonoBehaviour>());

        timing = Inactive("Timing", root.transform).AddComponent<HidingGameTiming>();
        var bonnie = timing.gameObject.AddComponent<AlternatingAnimation>();
        Set(bonnie, "_leftAnimation", Inactive("BonnieLeft"));
        Set(bonnie, "_rightAnimation", Inactive("BonnieRight"));
        Set(bonnie, "VfxPlayers", new VFXPlayer[0]);
        Set(timing, "Animations", bonnie);
        Set(timing, "GameMechanic", vent);
        Set(timing, "Speeds", Serialized(typeof(HidingGameTiming.PossibleSpeeds), ("Options", new HidingGameTiming.PossibleSpeeds.SpeedChance[0])));
        Set(vent, "Timing", timing);

        var house = root.AddComponent<HidingGameHousekeeping>();
        house.OnMinigameStart = new UnityEvent();
        house.OnMinigameFailed = lost = new UnityEvent();
        house.OnMinigameWin = won = new UnityEvent();
        Set(house, "HideMechanic", vent);
        Set(house, "AnimationTiming", timing);
        Set(timing, "GameController", house);
        root.SetActive(true);
    }

    [Fact]
    public void VentHeartMonitorIsWonByFollowingEveryBend()
    {
        MakeVentGame(out var vent, out var goal, out var timing, out var waves, out var won, out var lost);
        int bends = 0, wins = 0, losses = 0;
        won.AddListener(() => wins++);
        lost.AddListener(() => losses++);
        CurrentWaveType.OnEnter += onEnter = (type, wave) => { bends++; Press("Move", type == WaveType.PEAK ? Vector2.up : Vector2.down); };
        CurrentWaveType.OnExit += onExit = (type, wave) => Release("Move");

        Host.Frames(300, 1f / 60);
        Assert.True(timing.IsBonnieOnScreen);
        timing.OnAnimationEnd();
        Host.Frames(120, 1f / 60);

        Assert.True(bends >= 4);
        Assert.Equal((1, 0), (wins, losses));
        Assert.Equal(0, (int)Get(goal, "currentMistakes"));
        Assert.Equal(100f, waves.scrollSpeed);
        Assert.False(vent.HasFailed);
    }

    [Fact]
    public void VentHeartMonitorCountsOneMistakePerWrongBendAfterTheGraceAndFailsPastTheLimit()
    {
        MakeVentGame(out var vent, out var goal, out _, out var waves, out var won, out var lost);
        int wins = 0, losses = 0;
        won.AddListener(() => wins++);
        lost.AddListener(() => losses++);
        CurrentWaveType bend = null;
        var mistakes = new List<CurrentWaveType>();
        Set(goal, "onMistake", new UnityEvent());
        ((UnityEvent)Get(goal, "onMistake")).AddListener(() => mistakes.Add(bend));
        CurrentWaveType.OnEnter += onEnter = (type, wave) => { bend = wave; Press("Move", type == WaveType.PEAK ? Vector2.down : Vector2.up); };
        CurrentWaveType.OnExit += onExit = (type, wave) => Release("Move");

        Host.Frames(170, 1f / 60);
        Assert.NotNull(bend);
        Assert.Empty(mistakes);
        for (int i = 0; i < 600 && losses == 0; i++)
            Host.Frame(1f / 60);

        Assert.True(vent.HasFailed);
        Assert.Equal((0, 1), (wins, losses));
        Assert.Equal(3, mistakes.Count);
        Assert.Equal(3, new HashSet<CurrentWaveType>(mistakes).Count);
        Assert.Equal(130f, waves.scrollSpeed);
        Assert.Equal("broken", ((Image)Get(Get(goal, "Graphics"), "HeartRenderer")).sprite.name);
    }

    // The heartbeat hiding game: white and black hearts fly 300 units to the catcher; south catches the first heart
    // in range, three white hearts in four. The game lasts 6 seconds and allows two misses; a hiding-spot utility takes its result.
    HeartbeatMinigameScript MakeHeartbeatGame(out HeartCatcher catcher, out UnityEvent spotSafe, out UnityEvent spotFound)
    {
        MakeInput("MinigameRSouth");
        var sounds = ScriptableObject.CreateInstance<AudioClipCollectionScript>();
        var clips = new List<AudioClipInfo>();
        foreach (string pace in new[] { "Fast", "Normal", "Calm" })
            clips.Add(new AudioClipInfo { Name = $"Heartbeat ({pace})", Clips = new[] { new AudioClipWeightWrapper(new AudioClip { name = pace, length = 1f }) } });
        Set(sounds, "AudioClips", clips);
        Set(ScriptableObject.CreateInstance<SoundDatabaseDataScript>(), "HidingMinigameSoundCollection", sounds);

        var root = Inactive("HeartbeatGame");
        var game = root.AddComponent<HeartbeatMinigameScript>();
        catcher = Inactive("Catcher", root.transform).AddComponent<HeartCatcher>();
        var holder = Inactive("Hearts", root.transform).transform;
        var composer = Inactive("Composer", root.transform).AddComponent<HeartbeatComposer>();
        var generator = Inactive("Generator", root.transform).AddComponent<HeartGenerator>();
        generator.transform.position = new Vector3(-300f, 0f);
        var white = Host.Prefab("WhiteHeart", typeof(Heart)).GetComponent<Heart>();
        var black = Host.Prefab("BlackHeart", typeof(Heart)).GetComponent<Heart>();
        black.isBadHeart = true;
        Set(generator, "AssignedCatcher", catcher);
        Set(generator, "HeartPrefabs", new[] { new HeartGenerator.HeartSpawnInfo { Prefab = white.gameObject, Chance = 3f }, new HeartGenerator.HeartSpawnInfo { Prefab = black.gameObject, Chance = 1f } });
        Set(generator, "Spawn", generator.transform);
        Set(generator, "HeartContainer", holder);
        Set(generator, "HeartSpeed", 100f);
        composer.HeartFactories = new[] { generator };

        game.Duration = new LazyMagic.LazyClasses.Timer(6f);
        game.OnMinigameStart = new UnityEvent();
        game.OnMinigameStart.AddListener(composer.StartComposing);
        game.OnMinigameWin = new UnityEvent();
        game.OnMinigameFailed = new UnityEvent();
        game.OnMinigameEnded = new UnityEvent();
        game.OnButtonSouthEvent = new UnityEvent();
        game.OnButtonSouthEvent.AddListener(catcher.CaptureFirstHeart);
        var camera = new GameObject("Camera").AddComponent<Camera>();
        var fade = Inactive("Fade", root.transform).AddComponent<BackgroundFade>();
        Set(fade, "image", fade.gameObject.AddComponent<RawImage>());
        Set(game, "Composer", composer);
        Set(game, "HeartHolder", holder);
        Set(game, "PassiveHeartSound", new MixedAudioClip());
        Set(game, "currentCamera", camera);
        Set(game, "cameraShake", root.AddComponent<CameraShake>());
        Set(game, "backgroundFade", fade);

        var spot = new GameObject("HidingSpot").AddComponent<HidingMinigameUtility>();
        Set(spot, "OnSuccessEvent", spotSafe = new UnityEvent());
        Set(spot, "OnFailureEvent", spotFound = new UnityEvent());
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
        for (int i = 0; i < 480; i++)
        {
            Host.Frame(1f / 60);
            if (catcher.HeartsInRange.Count > 0 && catcher.HeartsInRange[0] is Heart first && !first.isBadHeart && first.withinCatcherRange)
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
        Assert.False(game.IsHeartbeatMinigameActive());
    }

    [Fact]
    public void HeartbeatHidingIsLostAtTheSecondMissedHeartBeforeTheTimeIsUp()
    {
        var save = NewSave();
        var game = MakeHeartbeatGame(out var catcher, out var safe, out var found);
        int wins = 0, losses = 0;
        safe.AddListener(() => wins++);
        found.AddListener(() => losses++);
        for (int i = 0; i < 480 && losses == 0; i++)
            Host.Frame(1f / 60);

        Assert.Equal((0, 1), (wins, losses));
        Assert.Equal(2, game.TotalMisses);
        Assert.True(game.Duration.elapsedSeconds < 6f);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, save.EventsCompleted);
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, save.TasksCompleted);
    }

    // Atari Starvation: the grey girl has 10 seconds of food; a key two units to her right ends the level.
    StarvationMain MakeStarvation(out TargetProximityTrigger food, out TargetProximityTrigger mob)
    {
        NewSave();
        MakeSceneEssentials("StarvationWin", "StarvationLose");
        MakeInput("Move");
        SingletonSO<AtariStarvationSettingScriptable>.Instance.StartingLifePoints = 10f;
        SingletonSO<AtariStarvationSettingScriptable>.Instance.MaxLifePoints = 20f;
        var root = Inactive("Starvation");
        var game = root.AddComponent<StarvationMain>();
        var girl = Inactive("GreyGirl", root.transform);
        girl.AddComponent<Rigidbody>().useGravity = false;
        girl.AddComponent<CustomAnimator>();
        Set(game, "GreyGirlObject", girl);
        Set(game, "FoodLabel", girl.AddComponent<TextMeshProUGUI>());
        Set(game, "StrFood", "Food");
        Set(game, "LevelHolder", Inactive("Level", root.transform));
        Set(game, "CinematicWin", "StarvationWin");
        Set(game, "CinematicLose", "StarvationLose");
        Set(game, "GreyGirlIdleAnim", "Idle");
        Set(game, "GreyGirlMoveAnim", "Walk");

        TargetProximityTrigger Pickup(string name, Vector3 at, UnityAction onEnter, UnityAction onExit = null)
        {
            var trigger = Inactive(name, root.transform).AddComponent<TargetProximityTrigger>();
            trigger.transform.position = at;
            trigger.MaxDistance = 0.5f;
            trigger.onTriggerEnter = new UnityEvent();
            trigger.onTriggerEnter.AddListener(onEnter);
            trigger.onTriggerExit = new UnityEvent();
            if (onExit != null) trigger.onTriggerExit.AddListener(onExit);
            return trigger;
        }
        StarvationKey key = null;
        StarvationFood meal = null;
        var keyTrigger = Pickup("Key", new Vector3(2f, 0f), () => key.OnPickup());
        Set(key = keyTrigger.gameObject.AddComponent<StarvationKey>(), "PickupProximity", keyTrigger);
        food = Pickup("Food", new Vector3(0f, 0f, 5f), () => meal.OnPickup());
        Set(meal = food.gameObject.AddComponent<StarvationFood>(), "PickupProximity", food);
        var agent = Inactive("Mob", root.transform).AddComponent<UnityEngine.AI.NavMeshAgent>();
        var starvationMob = agent.gameObject.AddComponent<StarvationMob>();
        mob = Pickup("Laugh", new Vector3(0f, 0f, -5f), starvationMob.MobIsInRange, starvationMob.MobsIsOutOfRange);
        Set(starvationMob, "Agent", agent);
        Set(starvationMob, "LaughTrigger", mob);
        Set(starvationMob, "FollowTrigger", mob);
        root.SetActive(true);
        Host.Frame(1f / 60);
        game.SetIsReady(true);
        return game;
    }

    [Fact]
    public void StarvationIsWonByWalkingToTheKey()
    {
        var game = MakeStarvation(out _, out _);
        Press("Move", Vector2.right);
        Host.Frames(120, 1f / 60);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);

        Host.Frames(90, 1f / 60);
        Assert.True(IsLoaded("StarvationWin"));
        Assert.False(IsLoaded("StarvationLose"));
    }

    [Fact]
    public void StarvationIsLostWhenTheFoodRunsOutSoonerWithAMobLaughingAndLaterWithFoodEaten()
    {
        var game = MakeStarvation(out var food, out var mob);
        SingletonSO<AtariStarvationSettingScriptable>.Instance.MobLifeDrainAdditionalPercent = 1f;
        var level = (GameObject)Get(game, "LevelHolder");
        Host.Frames(60, 1f / 60);
        mob.transform.position = Vector3.zero;
        Host.Frames(60, 1f / 60);
        Assert.Equal(1, game.ActiveMobsWithinRange);
        mob.transform.position = new Vector3(0f, 0f, -5f);
        food.transform.position = Vector3.zero;
        int frames = 120;
        for (; level.activeSelf && frames < 1200; frames++)
            Host.Frame(1f / 60);

        // 10 s of food and 2 s more from the meal, the laughing mob's second eating two: it runs out after 11 s.
        Assert.Equal(0, game.ActiveMobsWithinRange);
        Assert.InRange(frames, 650, 670);
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Host.Frames(70, 1f / 60);
        Assert.True(IsLoaded("StarvationLose"));
        Assert.False(IsLoaded("StarvationWin"));
    }

    // Lorvetia Decapitation: the grey girl steps half a block a press; a wall stands just west of her, the goal
    // five steps north; spikes fly across her row from three units off every second and hit within 0.4.
    DecapitationMain MakeDecapitation(out GameObject girl)
    {
        NewSave();
        MakeSceneEssentials("DecapitationWin", "DecapitationLose");
        MakeInput("MinigameLNorth", "MinigameLWest");
        var root = Inactive("Decapitation");
        var game = root.AddComponent<DecapitationMain>();
        girl = Inactive("GreyGirl", root.transform);
        var wall = Inactive("Wall", root.transform);
        wall.layer = LayerMask.NameToLayer("Obstacle");
        wall.transform.position = new Vector3(-0.15f, 0f);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 1f);
        Set(game, "GreyGirlObject", girl);
        Set(game, "LivesLabel", girl.AddComponent<TextMeshProUGUI>());
        Set(game, "StrLives", "Lives");
        Set(game, "CinematicWin", "DecapitationWin");
        Set(game, "CinematicLose", "DecapitationLose");
        var goal = Inactive("Goal", root.transform).AddComponent<TargetProximityTrigger>();
        goal.transform.position = new Vector3(0f, 0.4f);
        goal.MaxDistance = 0.05f;
        goal.SetTarget(girl.transform);
        goal.onTriggerEnter = new UnityEvent();
        goal.onTriggerEnter.AddListener(game.ReachedTheEnd);

        var respawn = Inactive("Spawner", root.transform).AddComponent<RespawnTarget>();
        Set(respawn, "trans", girl.transform);
        respawn.OnRespawn = new UnityEvent();
        var spike = Host.Prefab("Spike", typeof(DecapitationSpike)).GetComponent<DecapitationSpike>();
        var hit = spike.gameObject.AddComponent<TargetProximityTrigger>();
        hit.MaxDistance = 0.4f;
        hit.onTriggerEnter = new UnityEvent();
        hit.onTriggerEnter.AddListener(spike.PlayerHit);
        var spikes = Inactive("Spikes", root.transform).AddComponent<SpikeSpawner>();
        Set(spikes, "SpikePrefab", spike.gameObject);
        Set(spikes, "SpawnPosition", Inactive("Spawn Position", spikes.transform).transform);
        Set(spikes, "EndPosition", Inactive("End Position", spikes.transform).transform);
        Set(spikes, "SpikeParent", spikes.transform);
        ((Transform)Get(spikes, "SpawnPosition")).position = new Vector3(-3f, 0f);
        ((Transform)Get(spikes, "EndPosition")).position = new Vector3(3f, 0f);
        spikes.Respawner = respawn;
        root.SetActive(true);
        return game;
    }

    void Step(string direction)
    {
        Press(direction);
        Release(direction);
        Host.Frame(1f / 60);
    }

    [Fact]
    public void DecapitationIsWonBySteppingToTheGoalAndAWallStopsTheGirl()
    {
        var game = MakeDecapitation(out var girl);
        Host.Frame(1f / 60);
        for (int i = 0; i < 3; i++)
            Step("MinigameLWest");
        Assert.InRange(girl.transform.position.x, -0.04f, 0f);

        for (int i = 0; i < 5; i++)
            Step("MinigameLNorth");
        Assert.Equal(0.4f, girl.transform.position.y, 3);
        Host.Frames(70, 1f / 60);
        Assert.True(IsLoaded("DecapitationWin"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    [Fact]
    public void DecapitationIsLostAtTheThirdSpikeEachHitSendingTheGirlBackAndClearingTheSpikes()
    {
        var game = MakeDecapitation(out var girl);
        var label = (TMP_Text)Get(game, "LivesLabel");
        var spikes = Object.FindObjectOfType<SpikeSpawner>();
        Host.Frame(1f / 60);
        Step("MinigameLNorth");
        int frames = 0;
        while (label.text != "Lives: 2" && frames++ < 600)
            Host.Frame(1f / 60);
        Assert.Equal(Vector3.zero, girl.transform.position);
        Host.Frame(1f / 60);
        Assert.Equal(0, spikes.transform.childCount - 2);

        while (!IsLoaded("DecapitationLose") && frames++ < 1200)
            Host.Frame(1f / 60);
        Assert.Equal("Lives: 0", label.text);
        Assert.False(IsLoaded("DecapitationWin"));
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    // The phone: a keypad (1 2 3 / 4 5 6 / 7 8 9 / 0 under 8) whose highlight moves between neighbours; two
    // rounds show two numbers, then three, and the player dials them back. The game's achievements hold
    // Quick Memory.
    PhoneMinigame MakePhone(out Transform selector, out Transform outside, out UnityEvent firstMiss)
    {
        NewSave();
        MakeSceneEssentials("PhoneDone");
        MakeInput("Move", "Select");
        var memory = ScriptableObject.CreateInstance<AchievementDataScript>();
        Set(memory, "m_title", "Quick Memory");
        ScriptableObject.CreateInstance<AchievementDatabaseScript>().Achievements = new[] { memory };
        var achievements = Inactive("Achievements");
        var manager = achievements.AddComponent<AchievementManager>();
        foreach (string popup in new[] { "PopupWindow", "PopupOutsidePoint", "PopupInsidePoint" })
            Set(manager, popup, new GameObject(popup, typeof(RectTransform)).transform);
        achievements.SetActive(true);
        BaseMinigame.OverrideRoom = "PhoneDone";

        var root = Inactive("Phone");
        var game = root.AddComponent<PhoneMinigame>();
        var buttons = new List<GameObject>();
        for (int n = 0; n < 10; n++)
        {
            var button = Inactive(n.ToString(), root.transform);
            button.AddComponent<NeighborNode>();
            button.transform.position = n == 0 ? new Vector3(1f, -3f) : new Vector3((n - 1) % 3, -((n - 1) / 3));
            buttons.Add(button);
        }
        foreach (var button in buttons)
        {
            GameObject At(Vector3 p) => buttons.Find(b => b.transform.position == button.transform.position + p);
            var node = button.GetComponent<NeighborNode>();
            node.neighbors = new NeighborNode.Neighbors { Top = At(Vector3.up), Bottom = At(Vector3.down), Left = At(Vector3.left), Right = At(Vector3.right) };
        }
        var fields = new List<PhoneMinigame.InputFieldsWrap>();
        for (int round = 0; round < 2; round++)
        {
            var row = new List<GameObject>();
            for (int i = 0; i < 3; i++)
                row.Add(Inactive("Digit", root.transform).AddComponent<TextMeshProUGUI>().gameObject);
            fields.Add(new PhoneMinigame.InputFieldsWrap { InputField = row });
        }
        var emissives = new SpriteRenderer[10];
        for (int n = 0; n < 10; n++)
            emissives[n] = Inactive("Glow", root.transform).AddComponent<SpriteRenderer>();
        selector = Inactive("Selector", root.transform).transform;
        outside = Inactive("Outside", root.transform).transform;
        outside.position = new Vector3(10f, 10f);
        Set(game, "ImageTimer", Inactive("Timer", root.transform).AddComponent<Image>());
        Set(game, "DialButtons", buttons);
        Set(game, "StagedInputFields", fields);
        Set(game, "ButtonEmissionRenderer", root.AddComponent<SpriteRenderer>());
        Set(game, "ButtonPanelEmissives", emissives);
        Set(game, "MaskSelector", selector);
        Set(game, "OutsidePoint", outside);
        Set(game, "DialSFXs", new MixedAudioPlayer[10]);
        Set(game, "AnimatedButton", root.AddComponent<VFXPlayer>());
        Set(game, "AssignedFrame", new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 });
        Set(game, "CombinationsData", new[] { new PhoneMinigame.CombinationData { CombinationsCount = 2 }, new PhoneMinigame.CombinationData { CombinationsCount = 3 } });
        Set(game, "CombinationsEvents", new PhoneMinigame.CombinationEvent[0]);
        Set(game, "OnFirstAttemptConsumed", firstMiss = new UnityEvent());
        root.SetActive(true);
        Host.Frame(1f / 60);
        return game;
    }

    // The player watches the highlight blink the round's numbers while the keypad glows magenta.
    List<int> WatchNumbers(PhoneMinigame game, Transform selector, Transform outside)
    {
        var shown = new List<int>();
        var glow = (SpriteRenderer)Get(game, "ButtonEmissionRenderer");
        bool wasOutside = true, showing = false;
        for (int i = 0; i < 1200 && (!showing || glow.color == Color.magenta); i++)
        {
            Host.Frame(1f / 60);
            showing |= glow.color == Color.magenta;
            if (showing && wasOutside && selector.position != outside.position)
                shown.Add(int.Parse(((List<GameObject>)Get(game, "DialButtons")).Find(b => b.transform.position == selector.position).name));
            wasOutside = selector.position == outside.position;
        }
        Host.Frames(70, 1f / 60);
        return shown;
    }

    // Moves the highlight button by button to the number, then presses it.
    void Dial(int number, Transform selector)
    {
        var target = number == 0 ? new Vector3(1f, -3f) : new Vector3((number - 1) % 3, -((number - 1) / 3));
        while (selector.position != target)
        {
            Vector3 delta = target - selector.position;
            Vector2 step = delta.y > 0 && selector.position.y == -3f ? Vector2.up
                : Mathf.Abs(delta.x) > 0.5f && selector.position.y > -3f ? new Vector2(Mathf.Sign(delta.x), 0f)
                : new Vector2(0f, Mathf.Sign(delta.y));
            Press("Move", step);
            Host.Frame(1f / 60);
            Release("Move");
            Host.Frame(1f / 60);
        }
        Press("Select");
        Release("Select");
        Host.Frame(1f / 60);
    }

    [Fact]
    public void PhoneIsWonByDialingBackEachRoundsNumbersAndAFlawlessRunIsAQuickMemory()
    {
        var game = MakePhone(out var selector, out var outside, out var firstMiss);
        int misses = 0;
        firstMiss.AddListener(() => misses++);
        foreach (int digits in new[] { 2, 3 })
        {
            var shown = WatchNumbers(game, selector, outside);
            Assert.Equal(digits, shown.Count);
            foreach (int number in shown)
                Dial(number, selector);
        }
        Host.Frames(150, 1f / 60);

        Assert.Equal(0, misses);
        Assert.True(IsLoaded("PhoneDone"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Assert.True(AchievementManager.HasAchievement("Quick Memory"));
    }

    [Fact]
    public void PhoneWrongNumberCostsAnAttemptWithAJumpscareAndTheRoundIsShownAgain()
    {
        var game = MakePhone(out var selector, out var outside, out var firstMiss);
        int misses = 0;
        firstMiss.AddListener(() => misses++);
        var shown = WatchNumbers(game, selector, outside);
        Dial(shown[0], selector);
        Dial((shown[1] + 1) % 10, selector);
        Host.Frames(120, 1f / 60);
        Assert.Equal(1, misses);

        game.OnJumpscareDone();
        shown = WatchNumbers(game, selector, outside);
        Assert.Equal(2, shown.Count);
        foreach (int number in shown)
            Dial(number, selector);
        shown = WatchNumbers(game, selector, outside);
        Assert.Equal(3, shown.Count);
        foreach (int number in shown)
            Dial(number, selector);
        Host.Frames(150, 1f / 60);

        Assert.Equal(1, misses);
        Assert.True(IsLoaded("PhoneDone"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Assert.False(AchievementManager.HasAchievement("Quick Memory"));
    }
}
