/*
 * Builds a small night scene in code and drives the game's AI through simulated frames. Each test
 * calls Build, which hands Host BuildScene as the scene's builder and loads it. Tests then mostly
 * call PlayerIn to place Oswald and give the location a current room, and StartNight to feed
 * patrol paths and settings to the location and start the controllers. Private fields are filled
 * and read through Set and Get by name. Run and Host.Frames advance time in fixed steps, and
 * exceptions the game logs are gathered by OnLog and fail the test in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Xunit.Abstractions;
using ZALRIVAN;
using ZALRIVAN.AI;

// The animatronics' and NPCs' jobs on a night at the pizzeria: three rooms in a row (Stage, Kitchen, Storage) with a door
// between the first two, Oswald, Spring Bonnie and Chica with their controllers, the noise system and the game manager.
public class AnimatronicTests : GameTest
{
    /// <summary>
    /// Messages of exceptions logged while this instance's test runs. Dispose requires the list to
    /// be empty.
    /// </summary>
    readonly List<string> errors = new List<string>();
    /// <summary>
    /// Receives each exception with its stack, so the output of a failing Dispose shows where the
    /// exception was thrown.
    /// </summary>
    readonly ITestOutputHelper output;

    /// <summary>
    /// Filled by BuildScene as the scene is built, so they are null until Build has run and are
    /// replaced on each Build, including the one inside SaveAndContinue.
    /// </summary>
    protected GameManager Game;
    protected BonnieController Bonnie;
    protected ChicaController ChicaAI;
    protected Chica Chica;
    protected SpringBonnie Spring;
    protected Oswald Player;
    protected LocationManager Location;
    protected NoiseSystem Noise;
    protected GameObject Jumpscare;
    /// <summary>
    /// Room transforms by name, filled by Room. StartNight passes every key to the pathfinding data
    /// as a room name, so Office Past is known to the location even though no patrol adjacency
    /// reaches it.
    /// </summary>
    protected Dictionary<string, Transform> Rooms = new Dictionary<string, Transform>();
    /// <summary>
    /// The chase-music name given to the Bonnie controller, which the chase test then looks for in
    /// the audio manager.
    /// </summary>
    const string ChaseMusic = "FNAF OST - Endless Terror (bonnie chase)";

    public AnimatronicTests(ITestOutputHelper output)
    {
        this.output = output;
        // Hooked per test instance and unhooked in Dispose, so the handler does not outlive the
        // test.
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stack, LogType type)
    {
        // Only LogType.Exception is collected. Errors and warnings the game logs do not fail a
        // test.
        if (type == LogType.Exception) { errors.Add(condition); output.WriteLine(condition + "\n" + stack); }
    }

    // No job may end in an exception that the game's code logged.
    public override void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        // The finally block still runs the base teardown when the assertion throws, so a failing
        // test does not leave its scene behind.
        try { Assert.Empty(errors); }
        finally { base.Dispose(); }
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>
    /// Makes a new in-memory instance each call, so no two users share an asset.
    /// </summary>
    static T Asset<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

    // A sound of the scene: a player with its clip's mix.
    static MixedAudioPlayer Sound(string name)
    {
        var player = Add<MixedAudioPlayer>(new GameObject(name));
        // Each sound gets its own mix asset before anything reads the player's mixed audio.
        player.mixedAudio.Mix = Asset<AudioMix>();
        return player;
    }

    // An animatronic's body: its agent, and its animator and sprite on a child.
    static T Body<T>(string name, out CustomAnimator animator) where T : AnimatronicNPC
    {
        // The body is made inactive before any component is added, and this method does not
        // activate it again.
        var body = new GameObject(name);
        body.SetActive(false);
        var agent = body.AddComponent<NavMeshAgent>();
        var sprite = new GameObject("Sprite");
        sprite.transform.SetParent(body.transform);
        var renderer = sprite.AddComponent<SpriteRenderer>();
        animator = Add<CustomAnimator>(sprite);
        // The animator and the NPC are handed the same renderer, so the sprite the animator draws
        // is the one the NPC controls.
        Set(animator, "spriteRenderer", renderer);
        var npc = Add<T>(body);
        Set(npc, "navigationAgent", agent);
        Set(npc, "customAnimator", animator);
        Set(npc, "spriteRenderer", renderer);
        return npc;
    }

    /// <summary>
    /// Makes a trigger box on the Room layer at x along one row. With a 10-unit box and rooms 10
    /// apart, Stage at 0 covers x from -5 to 5 and Kitchen at 10 covers 5 to 15, so the two meet at
    /// x 5, between the door link's ends at 4.5 and 5.5.
    /// </summary>
    Transform Room(string name, float x)
    {
        var room = new GameObject(name);
        room.layer = LayerMask.NameToLayer("Room");
        room.transform.position = new Vector3(x, 0f, 0f);
        var box = room.AddComponent<BoxCollider>();
        // The box is centred one unit down, so it spans y from -1.5 to -0.5, just below the height
        // 0 that every position in these tests uses.
        box.center = new Vector3(0f, -1f, 0f);
        box.size = new Vector3(10f, 1f, 10f);
        box.isTrigger = true;
        // A second room with the same name replaces the earlier entry.
        Rooms[name] = room.transform;
        return room.transform;
    }

    // The night's scene, loaded as the game loads it, with the objects it holds.
    protected void Build()
    {
        // A fresh save in the current slot, so nothing a previous test or an earlier save wrote
        // carries into this scene.
        GameLoader.GameSaves[GameLoader.CurrentSaveSlot] = new GameSave("test");
        GameManager.StartNewGame();
        // The animatronics' current rooms are static and outlive a scene, so they are cleared
        // before the new scene loads.
        SpringBonnie.CurrentRoom = Chica.CurrentRoom = null;
        // The static chase and lure events keep their listeners across scenes. Clearing them stops
        // counters added by earlier tests from firing again.
        BonnieController.OnChaseEvent.RemoveAllListeners();
        BonnieController.OnLureEvent.RemoveAllListeners();
        // Host builds the scene of this name with BuildScene. Loading index 0 runs it, and the two
        // short frames let the new objects' start-up code run before the test continues.
        Host.SetScenes(scene => BuildScene(), "PIZ_Night2_Pizzeria(Past)");
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Host.Frames(2, 0.02f);
    }

    void BuildScene()
    {
        // The jumpscare prefab is also registered as a resource, so the capture and
        // scene-jumpscare tests can find its clone by name.
        Jumpscare = Host.Prefab("GameOverJumpscare");
        Host.AddResource("Prefabs/GameOverJumpscare", Jumpscare);

        AchievementPopup(null);
        // Office Past at x 40 lies well away from the three connected rooms at 0, 10 and 20. Most
        // tests park Oswald there.
        Room("Office Past", 40f);
        var stage = Room("Stage Past", 0f);
        var kitchen = Room("Kitchen Past", 10f);
        var storage = Room("Storage Past", 20f);

        var essentials = new GameObject("SceneEssentials");
        var faderObject = new GameObject("SceneFader");
        faderObject.transform.SetParent(essentials.transform);
        faderObject.SetActive(false);
        // The fader is switched off before its object is reactivated, so the SceneFader exists
        // under SceneEssentials without its update running.
        faderObject.AddComponent<SceneFader>().enabled = false;
        faderObject.SetActive(true);

        var locations = new GameObject("NavMesh");
        // NavMeshLocations is added while its object is inactive and woken only after the link
        // container and adjacency are set, so its start-up already has them.
        locations.SetActive(false);
        var nav = Add<NavMeshLocations>(locations);
        var links = new GameObject("Links");
        // The only door link. Its ends at x 4.5 and 5.5 straddle the Stage–Kitchen border at 5,
        // which is where the door test expects Bonnie to wait and then cross.
        var door = new GameObject("Link: Stage Past <=> Kitchen Past").AddComponent<OffMeshLink>();
        door.transform.SetParent(links.transform);
        door.startTransform = new GameObject("Stage side").transform;
        door.startTransform.position = new Vector3(4.5f, 0f, 0f);
        door.endTransform = new GameObject("Kitchen side").transform;
        door.endTransform.position = new Vector3(5.5f, 0f, 0f);
        Set(nav, "OffMeshLinkContainer", links);
        // Kitchen is the only room with two neighbours, so a patrol from Stage can only reach
        // Storage through Kitchen. Kitchen and Storage have no link object between them.
        Set(nav, "adjacentRoomInfoList", new[]
        {
            new NavMeshLocations.AdjacentRoomsInfo { Current = stage, Adjacent = new[] { kitchen } },
            new NavMeshLocations.AdjacentRoomsInfo { Current = kitchen, Adjacent = new[] { stage, storage } },
            new NavMeshLocations.AdjacentRoomsInfo { Current = storage, Adjacent = new[] { kitchen } },
        });
        locations.SetActive(true);

        Location = Add<LocationManager>(new GameObject("LocationManager"));
        var objectives = new GameObject("Objectives");
        objectives.SetActive(false);
        // The objective system's text is assigned while inactive, then the object is woken.
        Set(Add<ObjectiveSystem>(objectives), "textRef", objectives.AddComponent<TMPro.TextMeshProUGUI>());
        objectives.SetActive(true);
        var audio = new GameObject("AudioManager");
        Set(Add<AudioManager>(audio), "m_audioSrcPrefab", Host.Prefab("Music", typeof(AudioSource)));
        Add<ModifiedChaseMusic>(audio);
        Add<DirectionalAudioSystem>(new GameObject("DirectionalAudio"));
        Add<BaseInsanitySystem>(new GameObject("Insanity"));
        // The MainCamera tag makes this camera Camera.main, which the scene-jumpscare test
        // measures from.
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        var textBox = new GameObject("TextBox");
        // The text box is wired with its content, animator and continue button while inactive, and
        // the Text child carries the text animator player. The Freddy test shows and hides it to
        // pause his peeks.
        textBox.SetActive(false);
        textBox.transform.SetParent(new GameObject("Canvas").AddComponent<Canvas>().transform);
        new GameObject("Text").AddComponent<Febucci.UI.TextAnimatorPlayer>().transform.SetParent(textBox.transform);
        var content = new GameObject("Content");
        content.SetActive(false);
        var box = Add<TextBox>(textBox);
        Set(box, "content", content);
        Set(box, "textBoxAnimator", Add<Animator>(textBox));
        Set(box, "continueButton", new GameObject("Continue"));
        textBox.SetActive(true);
        Noise = Add<NoiseSystem>(new GameObject("NoiseSystem"));
        // The noise system's chase effect manager is given its own object.
        Set(Noise, "chaseEffect", Add<ChaseEffectManager>(new GameObject("ChaseEffect")));

        var oswaldObject = new GameObject("Oswald");
        // Oswald is wired while inactive. His controller is added disabled, so nothing steers him
        // and tests move him by setting Position. The jumpscare test reads that controller's
        // process flag.
        oswaldObject.SetActive(false);
        Player = Add<Oswald>(oswaldObject);
        Set(Player, "customAnimator", Add<CustomAnimator>(oswaldObject));
        Set(Player, "spriteRenderer", oswaldObject.AddComponent<SpriteRenderer>());
        Set(Player, "navigationAgent", oswaldObject.AddComponent<NavMeshAgent>());
        Set(Player, "normalCollider", oswaldObject.AddComponent<BoxCollider>());
        Set(Player, "phasedCollider", oswaldObject.AddComponent<SphereCollider>());
        Set(Player, "LadderCollider", new GameObject("Ladder"));
        var flashlight = Add<FlashlightManager>(new GameObject("Flashlight"));
        // The flashlight manager's flashlight is its own game object.
        flashlight.Flashlight = flashlight.gameObject;
        Set(Player, "m_flashlightManager", flashlight);
        Set(Player, "runTrails", new GameObject("Trails").AddComponent<ParticleSystem>());
        oswaldObject.AddComponent<OswaldController>().enabled = false;
        oswaldObject.SetActive(true);

        // Spring Bonnie's sound fields are filled by name: plain sounds, footstep players on a
        // sound, and clip randomizers on empty objects.
        Spring = Body<SpringBonnie>("Spring Bonnie", out _);
        foreach (var name in new[] { "passiveIdleSFX", "passiveMoveSFX", "passiveChaseSFX", "wheezingSFX", "luredMusic", "sameRoomMusic", "scaryTone" })
            Set(Spring, name, Sound(name));
        foreach (var name in new[] { "sameRoomFootsteps", "generatorOffSameRoomFootsteps", "otherRoomFootsteps" })
            Set(Spring, name, Add<FootstepNPC>(Sound(name).gameObject));
        foreach (var name in new[] { "screamSFX", "screamMuffledSFX", "laughSFX", "laughtMuffledSFX", "searchSFX" })
            Set(Spring, name, Add<AudioClipRandomizer>(new GameObject(name)));
        Set(Spring, "doorInteraction", Add<AnimatronicDoorInteraction>(new GameObject("Door Interaction")));

        Bonnie = Add<BonnieController>(new GameObject("BonnieController"));
        // Bonnie's controller sits on its own object, apart from Spring Bonnie's body, and gets
        // the chase music name.
        Set(Bonnie, "chase_music", ChaseMusic);

        Chica = Body<Chica>("Chica", out var chicaAnimator);
        foreach (var name in new[] { "passiveIdleSFX", "passiveMoveSFX", "passiveLuredSFX", "chicaGlitchSFX" })
            Set(Chica, name, Sound(name));
        Set(Chica, "walkSpeed", 3f);
        Set(Chica, "animGlitching", "glitching");
        Set(Chica, "animIdleSearching", "searching");
        Set(Chica, "animWalk", "walk");
        // Each of Chica's animations has 10 empty east-facing frames at 10 per second, so it lasts
        // one second. Only walk loops, so glitching and searching come to an end.
        var paired = new SerializableDictionary<string, Chica.AIActionsContainer>();
        var chicaActions = new List<CustomAnimator.AnimationAction>();
        foreach (var anim in new[] { "walk", "glitching", "searching" })
            chicaActions.Add(new CustomAnimator.AnimationAction { name = anim, loop = anim == "walk", framesPerSecond = 10f,
                directions = new List<CustomAnimator.ActionDirection> { new CustomAnimator.ActionDirection { direction = "E", frames = new Sprite[10] } } });
        // Pairs animation names with actions: glitching goes with CreateNoise and searching with
        // GrabLureItem. The scream test finds CreateNoise gone 1.5 seconds later, and the lure
        // test sees searching while GrabLureItem runs.
        paired.Add("glitching", new Chica.AIActionsContainer { actions = new[] { AIActions.CreateNoise } });
        paired.Add("searching", new Chica.AIActionsContainer { actions = new[] { AIActions.GrabLureItem } });
        Set(chicaAnimator, "actions", chicaActions);
        Set(Chica, "m_pairedActions", paired);
        // The end of any action on Chica's animator is routed to Chica.OnAnimationEnd.
        chicaAnimator.onAnyActionOver.AddListener(Chica.OnAnimationEnd);
        ChicaAI = Add<ChicaController>(new GameObject("ChicaController"));
        Set(ChicaAI, "Chica", Chica);
        var ranges = new SerializableDictionary<ChicaState, float>();
        // Chica detects at 4 units both while patrolling and while idling.
        ranges.Add(ChicaState.Patrolling, 4f);
        ranges.Add(ChicaState.Idling, 4f);
        Set(ChicaAI, "m_detectRangeSet", ranges);

        var gameObject = new GameObject("GameManager");
        // The game manager is built inactive and woken last, once every object it refers to exists
        // and is assigned.
        gameObject.SetActive(false);
        Game = Add<GameManager>(gameObject);
        Set(Game, "m_oswald", Player);
        Set(Game, "m_locationManager", Location);
        Set(Game, "m_springBonnie", Spring);
        Set(Game, "m_bonnieController", Bonnie);
        Set(Game, "m_Chica", Chica);
        Set(Game, "m_chicaController", ChicaAI);
        Set(Game, "m_acceptableCaptureRange", 0.3f);
        Set(Game, "m_hud", new GameObject("HUD"));
        Set(Game, "m_pauseMenu", new GameObject("Pause"));
        gameObject.SetActive(true);
    }

    // The player is in a room: the room the location shows, and the one the floor under Oswald names.
    protected Room PlayerIn(string room, Vector3 position)
    {
        Player.Position = position;
        // Makes a new inactive object carrying a disabled Room and a persistent-noise handler. It
        // is a separate object from the trigger room built by Room with the same name.
        var shown = new GameObject(room);
        shown.SetActive(false);
        shown.AddComponent<Room>().enabled = false;
        shown.AddComponent<RoomPersistentNoiseHandler>();
        shown.SetActive(true);
        // Current and visible room, and both names, are set directly, so the location places
        // Oswald there at once. The returned Room lets tests attach doors, cameras and lights.
        Set(Location, "currentRoom", shown.GetComponent<Room>());
        Set(Location, "visibleRoom", shown.GetComponent<Room>());
        Set(Location, "currentRoomName", room);
        Set(Location, "visibleRoomName", room);
        return shown.GetComponent<Room>();
    }

    // The night's data as the location loads it, with the scene's patrol paths and the animatronics' tuning, then the
    // location runs the animatronics' controllers.
    protected void StartNight(string bonnieRoom, string chicaRoom = null, AIPostPatrolDecision bonnieThen = AIPostPatrolDecision.KeepPatrolling)
    {
        // Paths are added to the lists of the loaded asset itself, not to a copy made here.
        var night = Resources.Load<NightInfoDataScript>("Night Info Data/PIZ_Night2_Settings");
        // Bonnie's path starts in the given room, ends with the chosen decision and is named
        // Start. A second path added later, as in the story-trigger test, therefore sits at index
        // 1.
        var bonniePath = PatrolPath.FromInitialPath(bonnieRoom);
        bonniePath.IdealAction = bonnieThen;
        bonniePath.Identifier = "Start";
        night.ConfiguredBonniePatrolPaths.Add(new PatrolPathNightInformation { patrolPaths = bonniePath });
        // Chica's path starts in her given room or, with none, in Bonnie's. In that case her
        // controller is not started below.
        night.ConfiguredChicaPatrolPaths.Add(new PatrolPathNightInformation { patrolPaths = PatrolPath.FromInitialPath(chicaRoom ?? bonnieRoom) });
        Set(Location, "currentNightConfig", night);
        var location = Asset<LocationConfigScript>();
        location.pathfindingData = Asset<MapPathfinderDataScript>();
        // Every room built by Room becomes one of the pathfinding data's room names.
        Set(location.pathfindingData, "m_roomNames", Rooms.Keys.ToArray());
        Set(Location, "currentLocationConfig", location);

        // The default AI settings must be found. Bonnie takes them before her AI is enabled and
        // run.
        Assert.True(SingletonSO<AISettingScript>.Instance.TryAcquireDefaultSettings(out var setting));
        Bonnie.UpdateSettings(setting);

        Bonnie.EnableAI();
        Assert.True(Bonnie.TryRun());
        if (chicaRoom == null) return;
        ChicaAI.EnableAI();
        Assert.True(ChicaAI.TryRun());
    }

    // Runs frames for a while, or until something holds.
    protected void Run(float seconds, Func<bool> until = null)
    {
        // Steps frames of 0.05 seconds and checks the condition before each one, so no frame runs
        // if it already holds. Two seconds is about 40 frames, and float rounding of the sum can
        // add one.
        for (float t = 0f; t < seconds && !(until?.Invoke() ?? false); t += 0.05f) Host.Frame(0.05f);
    }

    protected List<string> RoomsVisited(float seconds)
    {
        var visited = new List<string>();
        // The probe adds Bonnie's room whenever it differs from the last one recorded and returns
        // false, so the run lasts the full time. A null first room is not recorded, since
        // LastOrDefault of an empty list is null as well.
        Run(seconds, () =>
        {
            if (Bonnie.CurrentRoom != visited.LastOrDefault()) visited.Add(Bonnie.CurrentRoom);
            return false;
        });
        return visited;
    }

    [Fact]
    public void BonniePatrolsFromRoomToRoomPreferringTheOneSheHasNotSeen()
    {
        Build();
        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past");

        // From Stage only Kitchen is adjacent. From Kitchen she takes Storage, the room not yet
        // seen, over Stage. From Storage only Kitchen is left.
        Assert.Equal(new[] { "Stage Past", "Kitchen Past", "Storage Past", "Kitchen Past" }, RoomsVisited(16f));
        Assert.True(Bonnie.IsPatrollingMode);
    }

    [Fact]
    public void ChicaScreamsAtOswaldAndHerNoiseDrawsBonnie()
    {
        Build();
        // Oswald stands in the kitchen at (11, 0, 0.5), the room where Chica's patrol starts.
        PlayerIn("Kitchen Past", new Vector3(11f, 0f, 0.5f));
        int screams = 0;
        ChicaController.OnChicaScream.AddListener(() => screams++);
        StartNight("Stage Past", "Kitchen Past");

        // Waits for the scream, then checks that it fired once, gave the achievement, set Chica to
        // glitching's CreateNoise, and made a noise at her own position that lured Bonnie to the
        // kitchen.
        Run(2f, () => ChicaAI.IsScreamingMode);
        Assert.True(ChicaAI.IsScreamingMode);
        Assert.Equal(1, screams);
        Assert.True(AchievementManager.HasAchievement("Chica's Party"));
        Assert.Equal(AIActions.CreateNoise, ChicaAI.GetCurrentAction);
        Assert.True(Bonnie.IsLuringMode);
        Assert.Equal("Kitchen Past", Noise.NoisyRoom);
        Assert.Equal(Chica.Position, NoiseSystem.NoisePosition);

        // After 1.5 seconds more, the one-second glitching animation has ended, so CreateNoise is
        // no longer the action.
        Run(1.5f);
        Assert.NotEqual(AIActions.CreateNoise, ChicaAI.GetCurrentAction);
    }

    [Fact]
    public void ChicaGoesForTheFoodSheIsLuredWithAndIsSatisfied()
    {
        Build();
        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past", "Kitchen Past", AIPostPatrolDecision.Idle);
        Run(0.2f);
        var food = new GameObject("Pizza");
        // The pizza at (13, 0, 3) lies inside the kitchen's x range of 5 to 15.
        food.transform.position = new Vector3(13f, 0f, 3f);

        ChicaControllerUtility.LureAtGameObject(food);
        Assert.True(ChicaAI.IsLuredMode);
        Assert.Equal(AIActions.GotoLureItem, ChicaAI.GetCurrentAction);
        Run(3f, () => ChicaAI.GetCurrentAction == AIActions.GrabLureItem);
        // Chica's distance to the food must round to 0 at one decimal place, and searching is the
        // animation paired with GrabLureItem.
        Assert.Equal(0f, Vector3.Distance(Chica.Position, food.transform.position), 1);
        Assert.Equal("searching", Chica.GetCustomAnimator.Action);

        Run(8f, () => ChicaAI.IsSatisfiedMode);
        Assert.True(ChicaAI.IsSatisfiedMode);
        // Once satisfied, Chica no longer holds a lured position.
        Assert.Null(ChicaAI.LuredPosition);
    }

    [Fact]
    public void BonnieIsLuredToANoiseMakerAndBreaksIt()
    {
        Build();
        // Noise makers must be breakable and Radio available. Breaking it removes Radio from that
        // list, as checked below.
        GameSave.Current.Difficulty_BreakableNoiseMakers = true;
        GameSave.Current.Difficulty_AvailableNoiseMakers.Add("Radio");
        PlayerIn("Kitchen Past", new Vector3(12f, 0f, 3f));
        var radio = Add<AdventureInteractable>(new GameObject("Radio"));
        radio.transform.position = new Vector3(13f, 0f, 4f);
        var module = new GameObject("Noise").AddComponent<NoiseModule>();
        // The module is placed at the radio's origin, so module and radio share the position (13,
        // 0, 4). It is a persistent lure noise located at the module.
        module.transform.SetParent(radio.transform, false);
        Set(module, "attachedTo", radio);
        Set(module, "identifier", "Radio");
        Set(module, "noiseType", NoiseType.Lure);
        Set(module, "isPersistent", true);
        Set(module, "useModuleAsPosition", true);
        StartNight("Stage Past", bonnieThen: AIPostPatrolDecision.Idle);
        Run(0.2f);

        module.EmitNoise();
        Assert.True(Bonnie.IsLuringMode);
        Assert.Equal(radio.Identifier, NoiseSystem.PersistentNoiseIdentifier);
        Assert.Equal(module.transform.position, NoiseSystem.NoisePosition);
        // Emitting the noise registers the radio as the one object Bonnie is to break.
        Assert.Single(Bonnie.NoiseMakerBreakObjects);
        // Oswald moves to Storage, so the kitchen where the radio is has no Oswald when she
        // arrives.
        PlayerIn("Storage Past", new Vector3(22f, 0f, 0f));

        // She reaches the radio and stomps it. That ends the persistent noise, drops Radio from
        // the available list and empties the break list.
        Run(6f, () => Bonnie.GetCurrentAction == AIActions.NoiseMakerStomp);
        Assert.Equal(AIActions.NoiseMakerStomp, Bonnie.GetCurrentAction);
        Assert.Equal(0f, Vector3.Distance(Spring.Position, module.transform.position), 1);
        Assert.False(NoiseSystem.IsPersistentNoiseIsActive);
        Assert.DoesNotContain("Radio", GameSave.Current.Difficulty_AvailableNoiseMakers);
        Assert.Empty(Bonnie.NoiseMakerBreakObjects);

        Run(3f);
        // After the stomp she returns to patrolling.
        Assert.True(Bonnie.IsPatrollingMode);
    }

    [Fact]
    public void AStoryTriggerSendsBonnieToTheNightsNamedPatrolPath()
    {
        Build();
        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past");
        // A second path named Storage Watch is added to the running night's config after
        // StartNight, so it sits at index 1 after Start.
        var watch = PatrolPath.FromInitialPath("Storage Past");
        watch.Identifier = "Storage Watch";
        LocationManager.LoadedNightConfig.ConfiguredBonniePatrolPaths.Add(new PatrolPathNightInformation { patrolPaths = watch });
        Run(0.5f);
        // After half a second Bonnie is still on the Stage side of the border at x 5.
        Assert.True(Spring.Position.x < 5f);

        // The path is asked for in lower case, so its name is matched regardless of case. She is
        // teleported to its first room rather than walking there.
        Add<AIControllerUtility>(new GameObject("Trigger")).SetTargetPathAndTeleport("storage watch");
        Run(0.1f);
        Assert.Equal(1, Bonnie.PatrolPathIndex);
        Assert.Equal("Storage Past", Bonnie.CurrentRoom);
        Assert.True(Bonnie.IsPatrollingMode);
    }

    [Fact]
    public void BonnieWaitsAtTheDoorThenComesThroughIt()
    {
        Build();
        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past");

        // She stops at the link's Stage end, x 4.5 to two decimals, and holds there 1.5 seconds
        // more while still counted in Stage.
        Run(3f, () => Bonnie.IsAtDoor);
        Assert.Equal(AIActions.TryingToUseDoor, Bonnie.GetCurrentAction);
        Assert.Equal("Kitchen Past", Bonnie.m_nextRoom);
        Assert.Equal(4.5f, Spring.Position.x, 2);
        Run(1.5f);
        Assert.Equal(4.5f, Spring.Position.x, 2);
        Assert.Equal("Stage Past", Bonnie.CurrentRoom);

        // Within a second more she has crossed to the link's Kitchen end at 5.5 or beyond and left
        // the door.
        Run(1f, () => Bonnie.CurrentRoom == "Kitchen Past");
        Assert.Equal("Kitchen Past", Bonnie.CurrentRoom);
        Assert.False(Bonnie.IsAtDoor);
        Assert.True(Spring.Position.x >= 5.5f);
    }

    // Bonnie coming up to the door of Oswald's room, with him near it on his side, shakes the door for a while.
    [Fact]
    public void BonnieNearingTheDoorOfOswaldsRoomShakesIt()
    {
        Build();
        // Oswald stands at x 6.5 in the kitchen, a unit from the door at 5.5 that leads to Stage.
        var room = PlayerIn("Kitchen Past", new Vector3(6.5f, 0f, 0f));
        var doors = new GameObject("Doors");
        Set(room, "m_doorsContainer", doors);
        var doorObject = new GameObject("DoorTo: Stage Past");
        doorObject.transform.SetParent(doors.transform);
        doorObject.transform.position = new Vector3(5.5f, 0f, 0f);
        var door = Add<InteractableDoor>(doorObject);
        // The door's animator is a VFXPlayer on the same object.
        Set(door, "customAnimator", Add<VFXPlayer>(doorObject));
        var heard = new List<string>();
        door.OnDoorShake = new UnityEngine.Events.UnityEvent();
        door.OnDoorShake.AddListener(() => heard.Add("shake"));
        door.OnDoorInterval = new UnityEngine.Events.UnityEvent();
        door.OnDoorInterval.AddListener(() => heard.Add("still"));
        StartNight("Stage Past");

        // The first event is a shake while Bonnie is still in Stage. Half a second later the still
        // interval follows, and the door object has not moved.
        Run(3f, () => heard.Count > 0);
        Assert.Equal(new[] { "shake" }, heard);
        Assert.Equal("Stage Past", Bonnie.CurrentRoom);
        Run(0.5f);
        Assert.Equal(new[] { "shake", "still" }, heard);
        Assert.Equal(new Vector3(5.5f, 0f, 0f), doorObject.transform.position);
    }

    // A sound in the next room is heard from the door of Oswald's room that leads there: quieter for the way through,
    // and panned to that door's side of the room's camera.
    [Fact]
    public void ASoundInTheNextRoomIsHeardFromTheDoorOnItsSide()
    {
        Build();
        var room = PlayerIn("Kitchen Past", new Vector3(12f, 0f, 0f));
        var camera = new GameObject("Room Camera").AddComponent<Camera>();
        // The room camera is at x 10, east of the kitchen door at x 5.5.
        camera.transform.position = new Vector3(10f, 0f, -10f);
        Set(room, "m_roomCamera", camera);
        var doors = new GameObject("Doors");
        Set(room, "m_doorsContainer", doors);
        var door = Add<InteractableDoor>(new GameObject("DoorTo: Stage Past"));
        door.transform.SetParent(doors.transform);
        door.transform.position = new Vector3(5.5f, 0f, 0f);
        door.ConnectedRoom = "Stage Past";
        var stageDoors = new GameObject("Doors");
        stageDoors.transform.SetParent(Rooms["Stage Past"], false);
        var stageDoor = Add<DoorData>(new GameObject("DoorTo: Kitchen Past"));
        stageDoor.transform.SetParent(stageDoors.transform);
        stageDoor.transform.position = new Vector3(4.5f, 0f, 0f);
        // Four nodes in a chain: Kitchen, its door to Stage, Stage's door to Kitchen, then Stage.
        var nodes = new[] { "Kitchen Past", "Kitchen Past/DoorTo: Stage Past/0", "Stage Past/DoorTo: Kitchen Past/0", "Stage Past" };
        var paths = Asset<MapPathfinderDataScript>();
        Set(paths, "m_nodes", nodes);
        // Each node is 1 from its neighbours in the list and 0 from every other node, so the only
        // steps are along the chain.
        Set(paths, "m_levelGraphData", nodes.Select((node, i) => new NodeData { name = node,
            distances = nodes.Select((other, j) => new DistanceToNode { name = other, value = Math.Abs(i - j) == 1 ? 1 : 0 }).ToArray() }).ToArray());
        var location = Asset<LocationConfigScript>();
        location.pathfindingData = paths;
        Set(Location, "currentNightConfig", Resources.Load<NightInfoDataScript>("Night Info Data/PIZ_Night2_Settings"));
        Set(Location, "currentLocationConfig", location);
        Set(Location, "pathfinder", new Pathfinding(nodes.Length));
        // Distances are worked out from Kitchen, Oswald's room.
        LocationManager.GeneratePathfindingResult("Kitchen Past");
        // Sounds are made from this prefab. Its ManagedAudioSource holds the prefab's AudioSource
        // and uses the prefab's own transform as its icon.
        var pooled = Host.Prefab("Sound");
        var source = pooled.AddComponent<AudioSource>();
        Set(Add<ManagedAudioSource>(pooled), "m_audioSrc", source);
        Set(pooled.GetComponent<ManagedAudioSource>(), "m_icon", pooled.transform);
        Set(SingletonMB<DirectionalAudioSystem>.Instance, "m_managedAudioPrefab", pooled);

        // The sound at x 2 is in Stage. It is heard at the kitchen door that leads there, panned
        // fully left (-1) because that door lies left of the camera at x 10, and it is playing.
        Assert.True(DirectionalAudioSystem.TryCreateSound(new Vector3(2f, 0f, 0f), new AudioClip { name = "Footstep", length = 1f }, out var sound));
        Assert.Equal(door.Position, sound.transform.position);
        Assert.Equal(1f / 6f, sound.AudioSrc.volume, 3);
        Assert.Equal(-1f, sound.AudioSrc.panStereo, 3);
        Assert.True(sound.AudioSrc.isPlaying);
    }

    [Fact]
    public void BonniesPatrolNeverTakesALockedDoor()
    {
        Build();
        var locked = Resources.Load<LockedDoorsSO>("AI_Data/LockedDoors/FreddyNight1");
        // Adds a Kitchen–Storage doorway to the loaded locked-doors asset through its private
        // nested type, so the patrol from Kitchen can only turn back to Stage.
        var doorway = typeof(LockedDoorsSO).GetNestedType("Doorway", BindingFlags.NonPublic);
        ((IList)Get(locked, "lockedDoors")).Add(Activator.CreateInstance(doorway, "Kitchen Past", "Storage Past"));
        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past");

        Assert.Equal(new[] { "Stage Past", "Kitchen Past", "Stage Past" }, RoomsVisited(16f));
    }

    [Fact]
    public void BonnieOnlyChasesAnOswaldInFrontOfHerAndInReach()
    {
        Build();
        // Oswald at x -2 is in Stage with Bonnie, yet she idles. At the door end, x 4.5, she still
        // idles. At (2, 0, 1) she is chasing within a tenth of a second.
        PlayerIn("Stage Past", new Vector3(-2f, 0f, 0f));
        StartNight("Stage Past", bonnieThen: AIPostPatrolDecision.Idle);
        Run(3f);
        Assert.True(Bonnie.IsIdleMode);

        Player.Position = new Vector3(4.5f, 0f, 0f);
        Run(1f);
        Assert.True(Bonnie.IsIdleMode);

        Player.Position = new Vector3(2f, 0f, 1f);
        Run(0.1f);
        Assert.True(Bonnie.IsChasingMode);
    }

    [Fact]
    public void NoiseLuresBonnieOnlyWhenLoudEnoughForHowNearSheIsAndFades()
    {
        Build();
        PlayerIn("Storage Past", new Vector3(22f, 0f, 0f));
        // Oswald is in Storage, two rooms away from Bonnie in Stage.
        StartNight("Stage Past", bonnieThen: AIPostPatrolDecision.Idle);
        Run(0.2f);

        // Adding 100 leaves the level at 90, yet from two rooms away even that does not lure her.
        Noise.AddNoise(100f);
        Assert.Equal(90f, Noise.NoiseLevel, 1);
        Assert.False(Bonnie.IsLuringMode);
        Run(2f);
        // Two seconds take about one bar off: the range allows from 80% to 120% of NOISE_PER_BAR
        // below 90.
        Assert.InRange(Noise.NoiseLevel, 90f - NoiseSystem.NOISE_PER_BAR * 1.2f, 90f - NoiseSystem.NOISE_PER_BAR * 0.8f);

        // From the kitchen, next to Stage, one more unit on top of the current level is enough to
        // lure her to that room.
        PlayerIn("Kitchen Past", new Vector3(12f, 0f, 0f));
        Noise.AddNoise(1f);
        Assert.True(Bonnie.IsLuringMode);
        Assert.Equal("Kitchen Past", Noise.NoisyRoom);
        Assert.False(AchievementManager.HasAchievement("I Hear You"));
        Noise.AddNoise(100f);      // as loud as it gets
        Assert.True(AchievementManager.HasAchievement("I Hear You"));
    }

    [Fact]
    public void NoiseLuresBonnieToItThenSheGoesBackToPatrolling()
    {
        Build();
        PlayerIn("Kitchen Past", new Vector3(12f, 0f, 3f));
        StartNight("Stage Past");
        int lured = 0;
        BonnieController.OnLureEvent.AddListener(() => lured++);
        Run(0.2f);

        // A single noise fires the lure event once and marks the kitchen as the noisy room.
        Noise.AddNoise(100f);
        Assert.True(Bonnie.IsLuringMode);
        Assert.Equal(1, lured);
        Assert.Equal("Kitchen Past", Noise.NoisyRoom);
        // Oswald moves to Storage, yet Bonnie goes to the spot he made the noise from, (12, 0, 3),
        // then resumes patrolling, and NoisyRoom is left empty.
        PlayerIn("Storage Past", new Vector3(22f, 0f, 0f));

        Run(10f, () => Bonnie.IsPatrollingMode);
        Assert.True(Bonnie.IsPatrollingMode);
        Assert.Equal(0f, Vector3.Distance(Spring.Position, new Vector3(12f, 0f, 3f)), 1);
        Assert.Equal("", Noise.NoisyRoom);
    }

    [Fact]
    public void BonnieSeesOswaldChasesAndCatchesHimAndTheJumpscareComes()
    {
        Build();
        // Oswald at (4.5, 0, 2.5) shares Stage with Bonnie, who begins chasing him within 2
        // seconds.
        PlayerIn("Stage Past", new Vector3(4.5f, 0f, 2.5f));
        int chased = 0, jumpscares = 0;
        BonnieController.OnChaseEvent.AddListener(() => chased++);
        GameManager.OnJumpscare = () => jumpscares++;
        StartNight("Stage Past");
        Run(2f, () => Bonnie.IsChasingMode);
        Assert.True(Bonnie.IsChasingMode);
        Assert.Equal(1, chased);
        Assert.True(SingletonMB<AudioManager>.Instance.IsChaseMusic(ChaseMusic));
        // One more frame lets the chase music's volume follow the current distance.
        Host.Frame(0.05f);
        var music = SingletonMB<AudioManager>.Instance.CachedChasedMusic();      // louder as Bonnie nears
        float far = music.volume;
        // Volume is 1 minus distance over 4, held between 0.3 and 1. At distance 2 that is 0.5,
        // and at 4 or more it is 0.3.
        Assert.Equal(Mathf.Clamp(1f - Vector3.Distance(Spring.Position, Player.Position) / 4f, 0.3f, 1f), far, 2);

        Run(5f, () => GameManager.IsOswaldCaptured);
        Assert.True(GameManager.IsOswaldCaptured);
        // After the capture she is nearer, so the music is louder. Her controller is disabled and
        // Spring stops on the grab animation.
        Assert.True(music.volume > far);
        Assert.False(Bonnie.enabled);
        Assert.Equal("default_graboswald", Spring.StopAnimName);
        // One frame after the capture the jumpscare fires once and the prefab's clone is in the
        // scene.
        Host.Frame(0.05f);
        Assert.Equal(1, jumpscares);
        Assert.NotNull(GameObject.Find("GameOverJumpscare(Clone)"));
    }

    [Fact]
    public void OswaldHidesFromTheChaseAndBonnieGivesUpOnceTheHidingGameIsWon()
    {
        Build();
        PlayerIn("Stage Past", new Vector3(4.5f, 0f, 2.5f));
        StartNight("Stage Past");
        Run(2f, () => Bonnie.IsChasingMode);
        Assert.True(Bonnie.IsChasingMode);

        // Hiding turns the chase into a search without a capture. Ending the search sends her back
        // to patrolling with a GoToTargetRoom action queued.
        Player.SetHidden();
        Run(3f, () => Bonnie.IsSearchingMode);
        Assert.True(Bonnie.IsSearchingMode);
        Assert.False(GameManager.IsOswaldCaptured);

        Bonnie.EndSearching();
        Run(3f, () => Bonnie.IsPatrollingMode);
        Assert.True(Bonnie.IsPatrollingMode);
        Assert.Contains(AIActions.GoToTargetRoom, Bonnie.QueuedActions.Select(a => a.actions));
    }

    [Fact]
    public void OnNightFourMovingWhileTheLightsAreBackSetsOffTheAlarmThatLuresBonnie()
    {
        Build();
        PlayerIn("Kitchen Past", new Vector3(12f, 0f, 3f));
        StartNight("Stage Past");
        // A Rigidbody without gravity lets the test set Oswald's velocity to stand for him moving
        // or still.
        var body = Player.gameObject.AddComponent<Rigidbody>();
        body.useGravity = false;
        int alarms = 0;
        var alarmObject = new GameObject("Alarm");
        alarmObject.SetActive(false);
        var alarm = Add<PIZ_Night4_Alarm>(alarmObject);
        // OnAlarm gets a new event so that a counting listener can be added.
        Set(alarm, "OnAlarm", new UnityEngine.Events.UnityEvent());
        ((UnityEngine.Events.UnityEvent)Get(alarm, "OnAlarm")).AddListener(() => alarms++);
        var flicker = Add<PIZ_Night4_Flicker>(alarmObject);
        Set(flicker, "Alarm", alarm);
        // Fixed phase lengths: the flicker is active for 2 seconds and inactive for 1.
        Set(flicker, "active_duration", new FloatRange(2f, 2f));
        Set(flicker, "inactive_duration", new FloatRange(1f, 1f));
        var darkRoom = Add<PIZ_Night4_DarkRoomJumpscare>(alarmObject);
        int darkRoomScares = 0;
        darkRoom.OnDarkRoomJumpscareMet.AddListener(() => darkRoomScares++);
        alarmObject.SetActive(true);

        // While the flicker is inactive the kitchen is unlit, and moving sets off no alarm.
        Assert.True(PIZ_Night4_Flicker.IsInactive);
        Assert.False(GameSave.Current.GetIsRoomLit("PIZ_Night2", "Kitchen Past"));
        body.velocity = Vector3.forward;
        Run(0.5f);
        Assert.Equal(0, alarms);

        body.velocity = Vector3.zero;
        // Once active the room is lit. Standing still for half a second more still sets off no
        // alarm.
        Run(2f, () => PIZ_Night4_Flicker.IsActive);
        Assert.True(GameSave.Current.GetIsRoomLit("PIZ_Night2", "Kitchen Past"));
        Run(0.5f);
        Assert.Equal(0, alarms);

        // Moving while the light is back sets off one alarm, which brings the noise to 90 and
        // lures Bonnie, with no dark-room scare yet.
        body.velocity = Vector3.forward;
        Run(0.2f);
        Assert.Equal(1, alarms);
        Assert.Equal(90f, Noise.NoiseLevel, 1);
        Assert.True(Bonnie.IsLuringMode);
        Assert.Equal(0, darkRoomScares);

        // Once the active phase ends, one frame more shows two flickers counted and one dark-room
        // scare.
        Run(3f, () => PIZ_Night4_Flicker.IsInactive);
        Host.Frame(0.05f);
        Assert.Equal(2, PIZ_Night4_Flicker.FlickerCount);
        Assert.Equal(1, darkRoomScares);
    }

    // A scene's jumpscare comes from the game's prefab collection before the main camera and holds Oswald until it is gone.
    [Fact]
    public void AScenesJumpscareHoldsOswaldUntilItIsGone()
    {
        Build();
        new GameObject("JumpscareManager").AddComponent<JumpscareManager>();
        var trigger = new GameObject("Jumpscare Trigger").AddComponent<JumpscareCommands>();
        int ended = 0;
        trigger.OnJumpscareEnded.AddListener(() => ended++);
        // One frame lets the manager and trigger start before anything is spawned.
        Host.Frame(0.02f);

        trigger.SpawnJumpscare("GameOverJumpscare");
        Host.Frames(5, 0.02f);
        var jumpscare = GameObject.Find("GameOverJumpscare(Clone)");
        // The jumpscare sits 10 units in front of the main camera.
        Assert.Equal(Camera.main.transform.position + Vector3.forward * 10f, jumpscare.transform.position);
        // Oswald's controller stops processing while the jumpscare exists. Two frames after it is
        // destroyed, the end event fires once and processing resumes.
        Assert.False(Player.GetComponent<OswaldController>().process);
        Assert.Equal(0, ended);
        UnityEngine.Object.Destroy(jumpscare);
        Host.Frames(2, 0.02f);
        Assert.Equal(1, ended);
        Assert.True(Player.GetComponent<OswaldController>().process);
    }

    [Fact]
    public void EnvironmentJumpscareShowsWaitsPlaysItsAnimationAndEnds()
    {
        var go = new GameObject("Env Jumpscare");
        go.SetActive(false);
        var sprite = go.AddComponent<SpriteRenderer>();
        sprite.enabled = false;
        var animator = go.AddComponent<Animator>();
        animator.enabled = false;
        animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Scare", length = 1f } } };
        var jumpscare = Add<EnvJumpScareController>(go);
        Set(jumpscare, "_spriteRenderer", sprite);
        Set(jumpscare, "_animator", animator);
        // A 0.5-second delay before the 1-second clip.
        Set(jumpscare, "_delay", 0.5f);
        var heard = new List<string>();
        jumpscare.OnTimerStart.AddListener(() => heard.Add("timer"));
        jumpscare.OnAnimationStart.AddListener(() => heard.Add("start"));
        jumpscare.OnAnimationEnd.AddListener(() => heard.Add("end"));
        jumpscare.OnAnimationEnd.AddListener(jumpscare.DisableJumpscare);
        go.SetActive(true);

        // Playing starts the timer and shows the sprite at once, while the animator stays off
        // until the delay has passed.
        jumpscare.PlayAnimation("Scare");
        Assert.Equal(new[] { "timer" }, heard);
        Assert.True(sprite.enabled);
        Assert.False(animator.enabled);

        // 12 frames of 0.05 seconds is 0.6 seconds, past the 0.5-second delay, so the animation
        // has started on the Scare state.
        Host.Frames(12, 0.05f);
        Assert.Equal(new[] { "timer", "start" }, heard);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Scare"));

        // 20 more frames bring the total to 1.6 seconds, past the clip's end at 1.5.
        // DisableJumpscare, the last listener on the end event, then hides the sprite and stops
        // the animator.
        Host.Frames(20, 0.05f);
        Assert.Equal(new[] { "timer", "start", "end" }, heard);
        Assert.False(sprite.enabled);
        Assert.False(animator.enabled);
    }

    [Fact]
    public void OnNightFourFreddyPeeksThroughADoorOfOswaldsRoomThenLetsItBe()
    {
        Build();
        var room = PlayerIn("Kitchen Past", new Vector3(12f, 0f, 3f));
        var camera = new GameObject("Room Camera").AddComponent<Camera>();
        camera.orthographicSize = 5f;
        camera.transform.position = new Vector3(10f, 0f, -10f);
        Set(room, "m_roomCamera", camera);
        var doors = new GameObject("Doors");
        Set(room, "m_doorsContainer", doors);
        var doorObject = new GameObject("DoorTo: Storage Past");
        doorObject.transform.SetParent(doors.transform);
        // The door at x 14 leads east to Storage and uses the east-facing animation, which matches
        // Freddy's east-door peek below.
        doorObject.transform.position = new Vector3(14f, 0f, 0f);
        var door = Add<InteractableDoor>(doorObject);
        Set(door, "customAnimator", Add<VFXPlayer>(doorObject));
        door.enterAnimFacing = InteractableDoor.EnterAnimFacing.E;
        StartNight("Stage Past", bonnieThen: AIPostPatrolDecision.Idle);
        // After StartNight the night config is switched to night four, and the first-entry event
        // is marked done.
        Set(Location, "currentNightConfig", Resources.Load<NightInfoDataScript>("Night Info Data/PIZ_Night4_Settings"));
        GameSave.Current.EventsCompleted.Add("OnEntryFirstTime");

        var freddyObject = new GameObject("Freddy");
        freddyObject.SetActive(false);
        var freddy = Add<FreddyBlock>(freddyObject);
        // Debug values give a peek chance of 100, 2-second peeks, and exactly 30 seconds between
        // peeks.
        freddy.UseDebugValues = true;
        freddy.PeekChance = 100f;
        freddy.PeekDuration = 2f;
        freddy.PeekMinInterval = freddy.PeekMaxInterval = 30f;
        var peek = (FreddyBlock.AnimPlayerUtility)Get(freddy, "freddyEastDoorPeekAnim");
        // The east-door peek's start, loop and end parts are inactive objects, so the test can
        // follow the peek by which one is active.
        foreach (var part in new[] { "start", "loop", "end" })
        {
            var partObject = new GameObject(part);
            partObject.SetActive(false);
            Set(peek, part, partObject);
        }
        Set(peek, "vfxPlayerObj", Add<VFXPlayer>(new GameObject("Peek")));
        var jumpscare = new GameObject("Jumpscare");
        jumpscare.SetActive(false);
        Set(freddy, "jumpscareSequence", jumpscare);
        Set(freddy, "oswaldActor", new GameObject("Oswald Actor").transform);
        Set(freddy, "freddyNotes", Sound("Notes"));
        Set(Add<FreddyController>(freddyObject), "freddyBlockBehavior", freddy);
        freddyObject.SetActive(true);
        Run(0.1f);

        // Running Freddy starts a peek at once: the door becomes unusable, the start part shows
        // and the jumpscare sequence is active.
        Assert.True(SingletonMB<FreddyController>.Instance.TryRun());
        Assert.True(door.IsUnusable);
        Assert.True(((GameObject)Get(peek, "start")).activeSelf);
        Assert.True(jumpscare.activeSelf);
        door.AttemptOpen();        // Oswald tries the door that Freddy peeks through
        Assert.True(AchievementManager.HasAchievement("A Fun Time with Freddy"));

        // After 2.5 seconds the 2-second peek is over, so the door is usable again, the end part
        // shows and the jumpscare sequence is off.
        Run(2.5f);
        Assert.False(door.IsUnusable);
        Assert.True(((GameObject)Get(peek, "end")).activeSelf);
        Assert.False(jumpscare.activeSelf);

        // Freddy does not peek during a dialogue, but does again once it is over and his interval has passed.
        TextBox.Show(new[] { new TextBox.Message { text = "hi" } });
        // 31 seconds covers the 30-second interval, yet no peek comes while the text box is shown.
        Run(31f);
        Assert.False(door.IsUnusable);
        TextBox.Instance.Hide();
        Run(31f, () => door.IsUnusable);
        Assert.True(door.IsUnusable);
    }

    // Purple Bonnie with her controller, run by the location: idle until the room has hiding spots.
    PurpleBonnieController PurpleBonnie()
    {
        // Her chance is set in the save before she is built.
        GameSave.Current.Difficulty_PurpleBonnieChance = 5;
        var purpleObject = new GameObject("Purple Bonnie");
        purpleObject.SetActive(false);
        var purple = Add<PurpleBonnie>(purpleObject);
        Set(purple, "navigationAgent", purpleObject.AddComponent<NavMeshAgent>());
        Set(purple, "spriteRenderer", purpleObject.AddComponent<SpriteRenderer>());
        purple.m_jumpscareProximityTrigger = new[] { Add<ProximityTrigger>(new GameObject("Jumpscare Trigger")) };
        purple.m_hidingSprite = new[] { new GameObject("Hiding Sprite") };
        purple.m_sprite = new[] { new GameObject("Sprite") };
        var controller = Add<PurpleBonnieController>(new GameObject("PurpleBonnieController"));
        controller.PurpleBonnie = purple;
        // A tenth of a second lets her objects start before the controller is enabled and run.
        Run(0.1f);
        controller.EnableAI();
        Assert.True(controller.TryRun());
        return controller;
    }

    [Fact]
    public void PurpleBonnieHidesInOneOfTheRoomsSpotsAndLeavesWhenTheyGo()
    {
        Build();
        PlayerIn("Kitchen Past", new Vector3(12f, 0f, 3f));
        StartNight("Stage Past");
        var controller = PurpleBonnie();
        var purple = controller.PurpleBonnie;
        var purpleObject = purple.gameObject;
        var trigger = purple.m_jumpscareProximityTrigger[0];
        var hidingSprite = purple.m_hidingSprite[0];
        Assert.True(controller.IsIdleMode);
        Assert.False(trigger.enabled);

        var table = new GameObject("Table");
        var spotObject = new GameObject("Spot");
        spotObject.transform.position = new Vector3(13f, 0f, 2f);
        var spots = new GameObject("Spots");
        spots.SetActive(false);
        // The spot list is filled while inactive. Activating it is what sends her into hiding, as
        // the check right after shows.
        Set(Add<PurpleBonnieHidingSpotList>(spots), "m_Spots", new List<PurpleBonnieHidingSpot>
        {
            new PurpleBonnieHidingSpot { transform = spotObject.transform, originalObjects = new List<GameObject> { table } }
        });
        spots.SetActive(true);
        Assert.True(controller.IsHidingMode);
        Run(0.2f);
        // After 0.2 seconds she stands on the spot and the table she replaces is hidden, while her
        // jumpscare trigger and hiding sprite are on.
        Assert.Equal(spotObject.transform.position, purple.Position);
        Assert.False(table.activeSelf);
        Assert.True(purpleObject.activeSelf);
        Assert.True(trigger.enabled);
        Assert.True(hidingSprite.activeSelf);

        // Deactivating the list sends her back to idle, shows the table again and takes her out of
        // view.
        spots.SetActive(false);
        Assert.True(controller.IsIdleMode);
        Assert.True(table.activeSelf);
        Assert.False(purpleObject.activeSelf);
        Assert.False(trigger.enabled);
    }

    // With Purple Bonnie out, Chica searching where Oswald was, with no hiding spot there, still searches.
    [Fact]
    public void ChicaSearchesWhereOswaldWasWithNoHidingSpotWhilePurpleBonnieIsOut()
    {
        Build();
        PlayerIn("Kitchen Past", new Vector3(11f, 0f, 0.5f));
        StartNight("Stage Past", "Kitchen Past", AIPostPatrolDecision.Idle);
        PurpleBonnie();
        Run(0.2f);
        // The kitchen has no hiding spot list, yet Chica's search still includes a
        // SearchHidingSpot action and logs no exception.
        ChicaAI.SearchAtPlayerPosition();
        var actions = new List<AIActions>();
        // The probe records the current action each frame and never stops the run early.
        Run(10f, () => { actions.Add(ChicaAI.GetCurrentAction); return false; });

        Assert.Contains(AIActions.SearchHidingSpot, actions);
        Assert.Empty(errors);
    }

    // A kid of the night with its controller, run by the location on a patrol path to the room.
    NPCController Kid(string room)
    {
        var kidObject = new GameObject("Kid");
        kidObject.SetActive(false);
        var kid = Add<NPC>(kidObject);
        Set(kid, "navigationAgent", kidObject.AddComponent<NavMeshAgent>());
        Set(kid, "spriteRenderer", kidObject.AddComponent<SpriteRenderer>());
        Set(kid, "customAnimator", Add<CustomAnimator>(kidObject));
        // The kid's talk trigger gets its own object.
        Set(kid, "m_proximityTrigger", Add<ProximityTrigger>(new GameObject("Talk Trigger")));
        Set(kid, "walkSpeed", 2f);
        var controllerObject = new GameObject("Kid NPC");
        var controller = Add<NPCController>(controllerObject);
        controller.NPC = kid;
        // NPC and controller are linked both ways.
        Set(kid, "nPCController", controller);
        var npcs = Asset<NpcInfoDataScript>();
        npcs.prefixData = "PIZ_Night2";
        // The path is keyed by the controller object's name, Kid NPC, and starts in the given
        // room.
        npcs.ConfiguredNPCPaths.Add(new PatrolPathNPCInformation { nPCName = "Kid NPC", patrolPaths = PatrolPath.FromInitialPath(room) });
        Set(Location, "currentNpcConfig", npcs);
        // One frame of start-up before the controller is enabled and run, then 0.2 seconds of
        // running so the kid takes its first room.
        Run(0.1f);
        controller.EnableAI();
        Assert.True(controller.TryRun());
        Run(0.2f);
        return controller;
    }

    [Fact]
    public void AnNpcStopsToTalkWithOswaldThenRoamsAgain()
    {
        Build();
        PlayerIn("Kitchen Past", new Vector3(12f, 0f, 3f));
        StartNight("Stage Past");
        var controller = Kid("Storage Past");
        var kid = controller.NPC;
        Assert.Equal("Storage Past", controller.CurrentRoom);

        // Talking stops the kid in place for 3 seconds and holds it on IdleWaitDialogue. Roaming
        // ends the talk and puts the controller back to wondering.
        kid.TryToTalk();
        Assert.True(kid.IsTalking);
        Assert.Equal(NPCState.Talking, controller.GetAIState());
        Assert.Equal(AIActions.IdleWaitDialogue, controller.GetCurrentAction);
        var where = kid.Position;
        Run(3f);
        Assert.Equal(where, kid.Position);

        kid.TryToRoam();
        Assert.False(kid.IsTalking);
        Assert.True(controller.IsWonderingMode);
    }

    [Fact]
    public void OnNightTwoLightingFreddysHeadInTheDarkKitchenSucceedsOnce()
    {
        Build();
        var kitchen = PlayerIn("Kitchen Past", new Vector3(12f, 0f, 0f));
        StartNight("Stage Past", bonnieThen: AIPostPatrolDecision.Idle);
        var qte = Add<PIZ_Night2_Kitchen_QTE_Specific>(new GameObject("Kitchen QTE"));
        qte.Room = kitchen;
        qte.FreddyHead = new GameObject("Freddy Head").transform;
        // The head at x 14 is east of Oswald at x 12.
        qte.FreddyHead.position = new Vector3(14f, 0f, 0f);
        int successes = 0;
        qte.OnSuccessEvent.AddListener(() => successes++);
        // Success needs the room dark and Oswald facing the head. Lit and facing east fails, and
        // dark and facing west fails.
        qte.SetPlayerEntered(true);
        Player.CurrentFlaslightState = Oswald.FlashlightState.Equipped;
        Player.FacingDirection = AbsoluteDirectionEnum.East;
        Run(0.2f);
        Assert.Equal(0, successes);

        Location.SetRoomLit("Kitchen Past", false);
        Player.FacingDirection = AbsoluteDirectionEnum.West;
        Run(0.2f);
        Assert.Equal(0, successes);

        // Dark and facing east succeeds once, and the QTE then disables itself.
        Player.FacingDirection = AbsoluteDirectionEnum.East;
        Run(0.2f);
        Assert.Equal(1, successes);
        Assert.False(qte.enabled);
    }

    // The game saves; the continued game starts in a scene built anew and reads its saves back from their files.
    void SaveAndContinue()
    {
        // Build puts a fresh save in the slot. Running LoadAllAsync to the end replaces it with
        // what was written, so later checks see only what came back from the files.
        GameLoader.SaveGame(true);
        Build();
        IEnumerator loading = GameLoader.LoadAllAsync();
        while (loading.MoveNext()) { }
    }

    // The second night at the pizzeria, and its generator.
    void PizzeriaGenerator()
    {
        // Points the location at night two's settings and adds a generator assigned to the
        // pizzeria.
        Set(Location, "currentNightConfig", Resources.Load<NightInfoDataScript>("Night Info Data/PIZ_Night2_Settings"));
        Add<GeneratorSystem>(new GameObject("Generator")).AssignedLocation = PlayableLocation.Pizzeria;
    }

    // The night's generator: at the pizzeria it runs its shipped two minutes, trips and puts out the room's lights; its
    // switch powers it back. Each trip past the first adds two minutes to the next run; the can-trip can hold the timer.
    [Fact]
    public void GeneratorTripsWhenItsTimeRunsOutAndItsSwitchPowersItBack()
    {
        Build();
        PizzeriaGenerator();
        var room = PlayerIn("Kitchen Past", new Vector3(11f, 0f, 0.5f));
        var lit = new GameObject("Lights On");
        var unlit = new GameObject("Lights Off");
        lit.SetActive(false);
        unlit.SetActive(false);
        Set(room, "m_lightOn", lit);
        Set(room, "m_lightOff", unlit);
        var canTrip = Add<GeneratorCanTrip>(new GameObject("GeneratorCanTrip"));
        var generator = Add<GeneratorInterface>(new GameObject("Generator Switch"));
        int offs = 0, ons = 0;
        generator.OnGeneratorShutdown.AddListener(() => offs++);
        generator.OnGeneratorPowered.AddListener(() => ons++);

        // 599 frames of 0.2 seconds is 119.8 seconds, just short of the 120-second run. 0.4
        // seconds more passes it, and the generator trips once and counts the trip.
        Host.Frames(599, 0.2f);
        Assert.True(GeneratorSystem.IsActive);
        Run(0.4f);
        Assert.False(GeneratorSystem.IsActive);
        Assert.Equal((1, 0), (offs, ons));
        Assert.Equal(1, GameSave.Current.GeneratorTrips);
        Assert.True(unlit.activeSelf);
        generator.TogglePower();
        Assert.True(GeneratorSystem.IsActive);
        Assert.Equal(1, ons);
        Assert.True(lit.activeSelf);
        // After the first trip the next run is still 120 seconds. The second trip below raises it
        // to 240.
        Assert.Equal(120f, GeneratorSystem.TripMaxElapsed);

        // With HaltTimer set, 20 seconds pass while the elapsed time stays at 0, the value the
        // timer restarted from when powered.
        canTrip.HaltTimer = true;
        Run(20f);
        Assert.Equal(0f, GeneratorSystem.TripElapsed, 1);
        canTrip.HaltTimer = false;
        // 601 frames is 120.2 seconds, past the 120-second run, so the second trip comes. Powering
        // it back gives two shutdowns and two power-ups.
        Host.Frames(601, 0.2f);
        Assert.False(GeneratorSystem.IsActive);
        generator.TogglePower();
        Assert.Equal(240f, GeneratorSystem.TripMaxElapsed);
        Assert.Equal((2, 2), (offs, ons));
    }

    // A generator that was off when the game saved is still off when the game continues; powered back, it is on.
    [Fact]
    public void TheGeneratorsStateGoesWithTheSave()
    {
        Build();
        PizzeriaGenerator();
        Run(0.1f);
        // Shut down, then saved and continued. The rebuilt night's generator must start off.
        GeneratorSystem.Instance.DoGeneratorShutdown();
        SaveAndContinue();

        PizzeriaGenerator();
        Run(0.1f);
        Assert.False(GeneratorSystem.IsActive);
        GeneratorSystem.Instance.DoGeneratorPowered();
        SaveAndContinue();

        PizzeriaGenerator();
        Run(0.1f);
        Assert.True(GeneratorSystem.IsActive);
    }

    // Spring Bonnie's patrol goes with the save: the continued night finds her where she was, not at its start.
    [Fact]
    public void AContinuedNightFindsBonnieWhereTheSaveLeftHer()
    {
        Build();
        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past");
        // Waits until Bonnie is looking around in the kitchen, then saves. The continued night
        // starts her path in Stage again, so finding her in Kitchen shows the save took over.
        Run(16f, () => Bonnie.CurrentRoom == "Kitchen Past" && Bonnie.GetCurrentAction == AIActions.IdleLookAround);
        Vector3 where = Spring.Position;
        SaveAndContinue();

        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past");
        Run(0.1f);
        Assert.Equal("Kitchen Past", Bonnie.CurrentRoom);
        Assert.Equal(where, Spring.Position);
        Assert.True(Bonnie.IsPatrollingMode);
    }

    // Chica's patrol goes with the save: the continued night finds her where she was, not at its start.
    [Fact]
    public void AContinuedNightFindsChicaWhereTheSaveLeftHer()
    {
        Build();
        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Storage Past", "Stage Past", AIPostPatrolDecision.Idle);
        Run(60f, () => ChicaAI.CurrentRoom == "Kitchen Past");
        Vector3 where = Chica.Position;
        SaveAndContinue();

        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Storage Past", "Stage Past", AIPostPatrolDecision.Idle);
        // Chica's position is restored as soon as StartNight returns, before any frame runs.
        Assert.Equal(where, Chica.Position);
        Run(0.1f);
        Assert.Equal("Kitchen Past", ChicaAI.CurrentRoom);
        Assert.True(ChicaAI.IsPatrollingMode);
    }

    // A kid's patrol goes with the save: the continued night finds it where it was, not on the night's first path.
    [Fact]
    public void AContinuedNightFindsTheNpcWhereTheSaveLeftIt()
    {
        Build();
        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past");
        Vector3 where = Kid("Storage Past").NPC.Position;
        SaveAndContinue();

        PlayerIn("Office Past", new Vector3(40f, 0f, 0f));
        StartNight("Stage Past");
        // The continued night gives the kid a path to Stage, yet it is found in Storage where the
        // save left it.
        var kid = Kid("Stage Past");
        Assert.Equal("Storage Past", kid.CurrentRoom);
        Assert.Equal(where, kid.NPC.Position);
    }

    // Purple Bonnie's state goes with the save, which has the continued night run her again.
    [Fact]
    public void PurpleBonniesStateIsSavedForTheNight()
    {
        Build();
        PlayerIn("Kitchen Past", new Vector3(12f, 0f, 3f));
        StartNight("Stage Past");
        PurpleBonnie();
        SaveAndContinue();

        // The continued night's save holds Purple Bonnie as idling for the pizzeria night.
        Assert.Equal(PurpleBonnieState.Idling, GameSave.Current.PurpleBonnie_GetAIState("PIZ_Night2"));
    }
}
