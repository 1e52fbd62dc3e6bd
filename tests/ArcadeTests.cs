/*
 * Runs each arcade minigame end to end inside a host-driven Unity scene. The constructor gives
 * every test a fresh save in slot 0 and a persistent GameInput object whose Player action map has
 * one action per GameInput.KeyMap value. Each test then loads a scene whose objects a builder
 * method assembles, presses or holds those actions, steps frames with Run, and checks the game's
 * state, score, saved values and tickets. The builders rely on Add, With and Scene, which set
 * serialized fields by name before a component wakes and fill any field still left empty with new
 * objects. Exceptions logged during frames are gathered by OnLog and fail the test at the end of
 * the next Run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The arcade minigames: each starts, takes the player's input through GameInput, scores, and ends in a win or a
// loss whose result goes on (points, tickets, the events and the saves).
public class ArcadeTests : GameTest
{
    /// <summary>
    /// Actions keyed by the KeyMap name, so Press, Hold and Release can find them by the same
    /// string the tests pass; a name with no action throws KeyNotFoundException.
    /// </summary>
    readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();
    /// <summary>
    /// Exception messages with their stacks, filled by OnLog; an exception raised inside a frame
    /// reaches the test only through the log, so Run turns the first one into a failure.
    /// </summary>
    readonly List<string> exceptions = new List<string>();

    public ArcadeTests()
    {
        // Subscribed before any frame runs, so exceptions from the first scene load are caught
        // too; Dispose unsubscribes, since the static event would otherwise keep calling this
        // instance.
        Application.logMessageReceived += OnLog;
        // A fixed seed makes every use of UnityEngine.Random repeat the same sequence on each run,
        // which the exact counts and positions asserted below depend on.
        UnityEngine.Random.InitState(7);
        // Both static strings are emptied in one chained assignment, because static values carry
        // over from one test to the next.
        BaseMinigame.QueuedCinematics = BaseMinigame.OverrideRoom = string.Empty;
        AlternativeMusicManager.isRewardOngoing = false;
        // Each test gets its own save in slot 0; the next line makes it the current slot, which
        // GameSave.Current in the asserts reads.
        GameLoader.GameSaves[0] = new GameSave("1.0");
        GameLoader.CurrentSaveSlot = 0;
        var asset = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = asset.AddActionMap("Player");
        foreach (GameInput.KeyMap key in Enum.GetValues(typeof(GameInput.KeyMap)))
        {
            // Move is the only Value action because it carries a Vector2; every other key is a
            // Button, pressed and released with no value.
            var action = map.AddAction(key.ToString(), key == GameInput.KeyMap.Move ? InputActionType.Value : InputActionType.Button);
            // The keyboard path comes from the enum name, for example <Keyboard>/Interact.
            action.AddBinding("<Keyboard>/" + key);
            // Cancel gets a second binding, so a test can press it through the right mouse button
            // and check that this route is handled differently from the keyboard one.
            if (key == GameInput.KeyMap.Cancel) action.AddBinding("<Mouse>/rightButton");
            actions[key.ToString()] = action;
        }
        var input = new GameObject("GameInput");
        // The input object has to outlive the LoadScene calls, because tests move from a minigame
        // scene to the Arcade scene and back again.
        UnityEngine.Object.DontDestroyOnLoad(input);
        // With this order, PlayerInput already holds the asset when the GameInput component is
        // added.
        input.AddComponent<PlayerInput>().actions = asset;
        input.AddComponent<GameInput>();
    }

    public override void Dispose()
    {
        // Removing the handler first means no log from the base cleanup adds to this test's list.
        Application.logMessageReceived -= OnLog;
        base.Dispose();
        // The saves are cleared after the base cleanup, so the next test starts without this
        // test's slot.
        GameLoader.GameSaves.Clear();
    }

    // The pause menu asks for the GameManager, which a minigame scene played on its own (as here) doesn't hold.
    void OnLog(string message, string stack, LogType type)
    {
        // Only exceptions count; an exception whose stack passes through PauseMenu.CanPress is
        // dropped, and errors or warnings never fail a test.
        if (type == LogType.Exception && !stack.Contains("PauseMenu.CanPress")) exceptions.Add(message + "\n" + stack);
    }

    /// <summary>
    /// A full press and release with no frame in between. The value is for Value actions such as
    /// Move (a Vector2), and the binding names which of the action's bindings the press comes
    /// through.
    /// </summary>
    void Press(string name, object value = null, string binding = null)
    {
        InputHost.Press(actions[name], value, binding);
        InputHost.Release(actions[name]);
    }

    /// <summary>
    /// Hold leaves the action pressed across Run calls until Release, for inputs the games read
    /// continuously, such as Move or a held jump.
    /// </summary>
    void Hold(string name, object value = null) => InputHost.Press(actions[name], value);
    void Release(string name) => InputHost.Release(actions[name]);

    /// <summary>
    /// Steps frames of dt seconds until the running total reaches seconds; Run(1f) makes about 50
    /// frames of 0.02 s, and the float sum can add one more.
    /// </summary>
    void Run(float seconds, float dt = 0.02f)
    {
        for (float t = 0; t < seconds; t += dt) Host.Frame(dt);
        // Checked only after all frames, so the first logged exception is reported even if later
        // frames went on without one.
        if (exceptions.Count > 0) Assert.Fail(exceptions[0]);
    }

    // Builds a scene's objects when it loads, and loads it.
    static void Load(string scene, Action build)
    {
        // The build action runs whenever the scene loads. When a game ends and its cabinet's scene
        // loads again, the builder reruns and the test's variables point to the new objects, which
        // the Assert.NotSame checks rely on.
        Host.SetScenes(s => build(), scene);
        SceneManager.LoadScene(scene);
        // One frame lets the load complete before the test goes on, since LoadScene doesn't finish
        // within the call.
        Host.Frame(0.02f);
    }

    /// <summary>
    /// The field types Scene fills in when a builder leaves them empty; because TMP_Text is
    /// abstract, Scene adds a TextMeshProUGUI for a TMP_Text field.
    /// </summary>
    static readonly Type[] Views = { typeof(CanvasGroup), typeof(TMP_Text), typeof(TextMeshProUGUI), typeof(Image), typeof(SpriteRenderer), typeof(MixedAudioPlayer), typeof(Animator) };

    // As a scene gives them: the views (texts, images, panels, sounds, plain objects, which start hidden) are there.
    static Component Scene(Component component)
    {
        // Walks the component's own class and each base class up to MonoBehaviour, so fields
        // declared in a base such as BaseMinigame are filled too; DeclaredOnly keeps a field from
        // being visited once per level.
        for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only empty fields that Unity would serialize are touched: public or marked
                // SerializeField, and not NonSerialized. A field a builder already set is kept.
                if (f.GetValue(component) != null || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                Type type = f.FieldType;
                // A GameObject field gets an inactive object, like the hidden panels of a scene;
                // Transform and view fields get active objects named after the field.
                if (type == typeof(GameObject)) f.SetValue(component, Go(f.Name, null, false));
                else if (type == typeof(Transform)) f.SetValue(component, Go(f.Name).transform);
                else if (Views.Contains(type)) f.SetValue(component, Scene(Go(f.Name).AddComponent(type == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : type)));
            }
        return component;
    }

    // A component with its fields set before it wakes, as a scene loads it.
    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        // The object is switched off while the component is added and its fields are set, because
        // Unity doesn't run Awake or OnEnable on an inactive object. The earlier state is then
        // restored, so a root the builder made inactive stays off until the builder activates it.
        bool active = go.activeSelf;
        go.SetActive(false);
        var c = With(go.AddComponent<T>(), fields);
        go.SetActive(active);
        return c;
    }

    static T With<T>(T c, params object[] fields) where T : Component
    {
        // Fields alternate name and value: { "Tries", 2, "Shooter", shooter } sets Tries and then
        // Shooter. An odd count reads past the array's end and throws IndexOutOfRangeException.
        for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
        // Scene runs after the explicit values are set, so it fills only the fields the caller
        // left empty.
        return (T)Scene(c);
    }

    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the new object at local position zero under its parent.
        if (parent) go.transform.SetParent(parent, false);
        // The active state is applied last, so callers can create an object that starts hidden.
        go.SetActive(active);
        return go;
    }

    static T Ui<T>(string name) where T : Component => Go(name).AddComponent<T>();

    // The scene essentials every room holds: the scene fader under SceneEssentials, and the pause menu.
    static SceneFader Essentials()
    {
        // The root starts inactive, so neither PauseMenu nor SceneFader wakes before its fields
        // are set; activating the root at the end wakes them together.
        var root = Go("SceneEssentials", null, false);
        var pause = Go("PauseMenu", root.transform);
        pause.AddComponent<Animator>();
        // The pause panel and the settings start hidden, and the inventory tab carries both a
        // ButtonPointerEvent and a Button on one object.
        Add<PauseMenu>(pause, "_PausePanel", new PauseMenu.PausePanelData { panel = Go("Panel", null, false) },
            "_Settings", Go("Settings", null, false).AddComponent<RectTransform>(),
            "inventoryTabButton", Ui<ButtonPointerEvent>("Inventory").gameObject.AddComponent<Button>());
        var mask = Ui<Image>("Mask").GetComponent<RectTransform>();
        // The fader gets the mask image's RectTransform.
        var fader = Add<SceneFader>(Go("SceneFader", root.transform), "maskTransform", mask);
        AlternativeMusic(root.transform);
        root.SetActive(true);
        return fader;
    }

    // The end screen of the arcade games: fades in, and the player's Interact leaves the minigame.
    static MinigameEndscreenControl Endscreen(BaseMinigame game)
    {
        // Created inactive and given its game through MinigameManager. The game's own field for
        // the screen is set by the caller afterwards, because the screen needs the game to exist
        // first.
        var screen = Add<MinigameEndscreenControl>(Go("Endscreen", null, false), "MinigameManager", game);
        // Set after Add, so the field holds the CanvasGroup on the screen's own object rather than
        // any separate one Scene may have put there.
        Set(screen, "MyCanvasGroup", screen.gameObject.AddComponent<CanvasGroup>());
        // Alpha 0 makes the screen start fully transparent until it fades in.
        screen.MyCanvasGroup.alpha = 0;
        return screen;
    }

    /// <summary>
    /// A box collider of the given centre and size; a trigger reports overlaps, a solid box blocks.
    /// </summary>
    static BoxCollider Box(string name, Vector3 at, Vector3 size, bool trigger)
    {
        var box = Go(name).AddComponent<BoxCollider>();
        box.transform.position = at;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    // Skeeball: a lane along z with one scoring hole across its end; one ball a try.
    SkeeballMinigameRevised MakeSkeeball(int tries, out SkeeballScorekeeper scorer)
    {
        // The root stays inactive until every part is wired, so SkeeballMinigameRevised wakes with
        // all its fields in place.
        var root = Go("Skeeball", null, false);
        var ball = Go("Ball", null, false);
        ball.tag = "Player";
        // The ball's Rigidbody and SphereCollider go into ShotSkeeball's fields before the ball
        // wakes; the ball is then switched on by itself.
        var shot = Add<ShotSkeeball>(ball, "Rigid", ball.AddComponent<Rigidbody>(), "Collider", ball.AddComponent<SphereCollider>());
        ball.SetActive(true);
        // The lane's top surface is at y = 0 and it runs from z = -5 to 25 and x = -20 to 20, so a
        // ball set at y = 0.5 (the default sphere radius is 0.5) rests on it.
        Box("Lane", new Vector3(0, -0.5f, 10), new Vector3(40, 1, 30), false);
        // The hole is a trigger from z = 11 to 13 and across the lane's full 40 width, so a ball
        // rolling straight along z passes through it; each ball in it is worth 30.
        Add<SkeeballTarget>(Box("Hole", new Vector3(0, 0.5f, 12), new Vector3(40, 2, 2), true).gameObject, "points", 30);
        var aimer = Add<SkeeballAimer>(Go("Aimer"), "directionTransform", Go("Direction").transform);
        var power = Add<SkeeballPower>(Go("Power"));
        var start = Go("Start").transform;
        start.position = new Vector3(0, 0.5f, 0);
        // The shooter joins the aim direction, the power, the ball and its start point.
        var shooter = Add<SkeeballShooter>(Go("Shooter"), "Aimer", aimer, "Power", power, "Ball", shot, "BallStart", start);
        // One scoreboard, named Player, with its score display and blinker.
        var board = new SkeeballScorekeeper.Scoreboard { name = "Player", ScoreDisplay = Add<ArcadeScoreScript>(Go("Score")), Blinker = Add<ScoreBlinker>(Go("Blink")) };
        scorer = Add<SkeeballScorekeeper>(Go("Scorer"), "Players", new[] { board });
        // Tries sets the number of balls; the tries UI has two icons to match the two tries the
        // first test plays.
        var game = Add<SkeeballMinigameRevised>(root, "Tries", tries, "Shooter", shooter, "Ball", shot, "Scorer", scorer,
            "TriesUI", Add<SkeeballTriesUI>(Go("Tries"), "BallIcons", new[] { Go("Icon1"), Go("Icon2") }), "m_scoreType", BaseMinigame.ScoreType.Points);
        // Set only once the game exists, because Endscreen needs the game.
        Set(game, "EndscreenControl", Endscreen(game));
        root.SetActive(true);
        return game;
    }

    // The arcade room's ticket giver; the dispenser it switches on gives the tickets to the save.
    static TicketGiver MakeTicketGiver(params object[] rates)
    {
        // The room and its dispenser start inactive; each test activates the room after the Arcade
        // scene has loaded.
        var room = Go("TicketGiver", null, false);
        var dispenser = Go("Dispenser", null, false);
        var interaction = new Interaction();
        // The interaction's one reward is the Ticket item.
        interaction.Rewards.Add(new Interaction.Reward { Give = Interaction.Reward.Type.Item, Identifier = "Ticket" });
        // The same dispenser object is both PointsWinGameObject and winTicket, so the giver ends
        // up in the same AutoInteraction whichever of the two it switches on; lose and cancel
        // start hidden.
        var giver = Add<TicketGiver>(room, "Interact", Add<AutoInteraction>(dispenser, "interactions", new List<Interaction> { interaction }),
            "PointsWinGameObject", dispenser, "winTicket", dispenser, "lose", Go("Lose", null, false), "cancel", Go("Cancel", null, false));
        // Rates are name and value pairs, as with With. The room is still inactive here, so they
        // are in place before the giver wakes.
        for (int i = 0; i < rates.Length; i += 2) Set(giver, (string)rates[i], rates[i + 1]);
        return giver;
    }

    /// <summary>
    /// A score earns the tickets of the highest cutoff it reaches: 60 points reach 50 but not 100,
    /// which gives 4 tickets.
    /// </summary>
    static TicketGiver.PredefinedExhangeRate SkeeballRate() => new TicketGiver.PredefinedExhangeRate
    {
        ArcadeSceneName = "Minigame_SkeeBall",
        Thresholds = new[] { new TicketGiver.PredefinedExhangeRate.Cutoff { minimumScore = 0, tickets = 1 },
            new TicketGiver.PredefinedExhangeRate.Cutoff { minimumScore = 50, tickets = 4 },
            new TicketGiver.PredefinedExhangeRate.Cutoff { minimumScore = 100, tickets = 9 } }
    };

    [Fact]
    public void SkeeballThrowsScoreAndTheArcadePaysThemInTickets()
    {
        SkeeballScorekeeper scorer = null;
        // Two tries, so two balls are thrown.
        Load("Minigame_SkeeBall", () => { Essentials(); MakeSkeeball(2, out scorer); });
        // The game gets time to start before the first input.
        Run(2.5f);

        Press("HoldBreath");       // the aim stops
        Run(0.3f);
        Press("HoldBreath");       // the power stops, the ball rolls into the hole
        Run(2f);
        // The first ball rolls straight through the hole, so the score is one hole's worth, 30.
        Assert.Equal(30, scorer.getScore());

        // The second ball: aim and power are stopped back to back, with no frames between the two
        // presses.
        Press("HoldBreath");
        Press("HoldBreath");
        Run(5f);
        // Two balls in the hole make 2 × 30 = 60 points, and the test expects that to count as a
        // win.
        Assert.Equal(60, BaseMinigame.getPoints());
        Assert.True(BaseMinigame.getHasWon());

        // The Arcade scene is loaded with the skeeball exchange rate on the giver.
        Load("Arcade", () => MakeTicketGiver("SkeeballExchange", SkeeballRate()).gameObject.SetActive(true));
        Run(0.1f);
        // 60 points pass the 50 cutoff but not 100, so the giver pays 4 tickets into the save.
        Assert.Equal(4, GameSave.Current.GetOwnedAmount("Ticket"));
    }

    [Fact]
    public void ALostLastBallEndsTheSkeeballGame()
    {
        SkeeballMinigameRevised game = null;
        Load("Minigame_SkeeBall", () =>
        {
            Essentials();
            game = MakeSkeeball(1, out _);
            // With the hole switched off, a ball rolling down the lane scores nothing.
            GameObject.Find("Hole").SetActive(false);      // this lane has no hole: the ball is lost
            // The play zone spans x = -20 to 20, y = -2 to 2 and z = -5 to 25, so a ball that
            // rolls past the lane's far end leaves it.
            Add<LostBallRecall>(Go("Recall"), "playZone", new Bounds(new Vector3(0, 0, 10), new Vector3(40, 4, 30)), "Ball", GameObject.Find("Ball"));
        });
        Run(2.5f);
        Press("HoldBreath");
        Press("HoldBreath");
        // Long enough for the only ball to roll off and be counted as lost.
        Run(8f);
        // With the one try gone, the end screen is switched on.
        Assert.True(((MinigameEndscreenControl)Get(game, "EndscreenControl")).gameObject.activeSelf);
    }

    [Fact]
    public void LeavingEarlyPaysNoTicketsAndRatesKeepToTheirBounds()
    {
        TicketGiver giver = null;
        Load("Minigame_SkeeBall", () => { Essentials(); MakeSkeeball(2, out _); });
        Run(1f);
        Press("Cancel");                                  // too early to leave
        Run(1.5f);
        Press("Cancel", binding: "<Mouse>/rightButton");  // a right click never leaves
        // The right-click press left no completed event, so the game hasn't ended.
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
        Press("Cancel");
        // The keyboard Cancel, 2.5 s into the game, leaves it and records the event in the save.
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);

        Load("Arcade", () => (giver = MakeTicketGiver("SkeeballExchange", SkeeballRate())).gameObject.SetActive(true));
        Run(0.1f);
        // After leaving early, the giver shows its cancel object and not its lose object.
        Assert.True(((GameObject)Get(giver, "cancel")).activeSelf);
        Assert.False(((GameObject)Get(giver, "lose")).activeSelf);
        // A game that was left pays nothing.
        Assert.Equal(0, GameSave.Current.GetOwnedAmount("Ticket"));

        var skeeball = SkeeballRate();
        // 49 is under the 50 cutoff and keeps 1 ticket; 500 passes 100 and gets 9.
        Assert.Equal(new[] { 1, 1, 4, 9 }, new[] { 0, 49, 50, 500 }.Select(skeeball.evaluate));
        // The maximum caps the result: 9 becomes 5.
        skeeball.maximum = 5;
        Assert.Equal(5, skeeball.evaluate(500));
        var proportional = new TicketGiver.ProportionalExchangeRate { pointToTicketRatio = 0.2f, maximum = 13 };
        // With a 0.2 ratio, 3 points make 0.6, which gives 1 ticket, so the fraction isn't
        // dropped; 50 make 10, and 100 would make 20 but the maximum holds it to 13.
        Assert.Equal(new[] { 0, 1, 10, 13 }, new[] { 0, 3, 50, 100 }.Select(proportional.evaluate));
    }

    // The scene's wiring of a shot: its trigger event switches it off (GameObject.SetActive(false)) when it hits.
    public class Vanish : MonoBehaviour
    {
        /// <summary>
        /// Hiding the object ends its collisions and lets the pool reuse it.
        /// </summary>
        public void Now() => gameObject.SetActive(false);
    }

    // A trigger event as the scene wires it: the entering of a collider of the tag sets off the action.
    static void OnEnter(GameObject go, string tag, UnityAction action)
    {
        // The collider becomes a trigger, so a hit reports an overlap instead of stopping the
        // other body.
        go.GetComponent<Collider2D>().isTrigger = true;
        // Added through Add, so the tag settings are in place when the component wakes; the
        // listener is attached afterwards.
        var trigger = Add<OnTriggerEnter2DEvent>(go, "detectByTag", true, "tagToDetect", tag);
        ((UnityEvent)Get(trigger, "OnTriggerEnter")).AddListener(action);
    }

    static GameObject Box2D(string name, Vector2 at, Vector2 size, UnityAction onPlayer = null)
    {
        var go = Go(name);
        go.transform.position = at;
        go.AddComponent<BoxCollider2D>().size = size;
        // Only objects given an action get a trigger event; the floor and the plain boxes stay
        // solid.
        if (onPlayer != null) OnEnter(go, "Player", onPlayer);
        return go;
    }

    static Rigidbody2D Player2D(Vector2 at, float gravity = 0)
    {
        var player = Box2D("Player", at, Vector2.one);
        player.tag = "Player";
        var body = player.AddComponent<Rigidbody2D>();
        // Gravity defaults to 0, so the body stays where it is placed in the top-down games; the
        // hat game passes 1 so the player falls onto its floor.
        body.gravityScale = gravity;
        return body;
    }

    // A shot to be pooled: it flies without gravity and vanishes on hitting a collider of the tag.
    static Rigidbody2D Shot(string tag, string hits)
    {
        // Created as a prefab object that the games instantiate from, with its collider and body.
        var shot = Host.Prefab(tag, typeof(BoxCollider2D), typeof(Rigidbody2D));
        shot.tag = tag;
        shot.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.4f);
        // The shot switches itself off on the first collider of the tag it enters.
        OnEnter(shot, hits, shot.AddComponent<Vanish>().Now);
        var body = shot.GetComponent<Rigidbody2D>();
        // No gravity, so a shot keeps to the straight line it is fired along.
        body.gravityScale = 0;
        return body;
    }

    // The hat game: a floor with six hats along it, the exit door beyond them and the out-of-bounds zone above.
    HatMiniGame MakeHatGame()
    {
        var root = Go("HatGame", null, false);
        // A PauseResume on a Music child of the root.
        Add<PauseResume>(Go("Music", root.transform));
        // The 1-unit player centred at y = 0.5 sits on the floor, whose top is at y = 0, and
        // gravity 1 keeps it there.
        var body = Player2D(new Vector2(0, 0.5f), 1);
        var game = Add<HatMiniGame>(root, "_PlayerRB2D", body, "_PlayerSprite", body.gameObject.AddComponent<SpriteRenderer>(),
            "_MoveSpeed", 5f, "_JumpForce", 10f);
        Set(game, "ArcadeEndscreen", Endscreen(game));
        Box2D("Floor", new Vector2(0, -0.5f), new Vector2(40, 1));
        // Six hats, at x = 2 to 7.
        for (int i = 0; i < 6; i++)
        {
            // The variable is declared before the lambda that uses it, so each hat's callback
            // hides that hat itself; hiding it stops the hat from scoring a second time.
            GameObject hat = null;
            hat = Box2D("Hat", new Vector2(2 + i, 0.5f), new Vector2(0.5f, 0.5f), () => { game.AlterScore(1); hat.SetActive(false); });
        }
        // The door at x = 9 lies past the last hat, and touching it calls ExitDoor.
        var door = Box2D("Door", new Vector2(9, 0.5f), Vector2.one, game.ExitDoor);
        // The door starts hidden and is given to the game, which opens it once enough hats are
        // taken.
        door.SetActive(false);
        Set(game, "_ExitDoor", door);
        // A band from y = 3.5 to 4.5 across the whole room; a jump that reaches it calls
        // PlayerOutOfBounds_Death.
        Box2D("OutOfBounds", new Vector2(0, 4), new Vector2(40, 1), game.PlayerOutOfBounds_Death);
        root.SetActive(true);
        return game;
    }

    [Fact]
    public void HatGameIsLostAboveTheRoomAndWonThroughTheDoorForTickets()
    {
        HatMiniGame game = null;
        Load("Minigame_HatGame", () => { Essentials(); game = MakeHatGame(); });
        Run(1f);
        // Select starts the game.
        Press("Select");
        Hold("HoldBreath");        // a jump out of the room
        Run(1f);
        Release("HoldBreath");
        // The jump reached the out-of-bounds band, which ended the game in PlayerDeath.
        Assert.Equal(BaseMinigame.MiniGameState.PlayerDeath, game.gameState);
        Run(4f);
        Assert.False(BaseMinigame.getHasWon());
        Press("Interact");         // leaves the end screen; the cabinet's scene comes back
        var lost = game;
        Run(1.5f);
        // The cabinet's scene loaded again and the builder made a new game, so the variable now
        // holds a different object.
        Assert.NotSame(lost, game);

        Run(1f);
        Press("Select");
        Hold("Move", new Vector2(1, 0));
        Run(1f);
        // After a second moving right at speed 5 from x = 0, four hats have been taken.
        Assert.Equal(4, game.Score);
        // Four hats aren't enough to open the door.
        Assert.False(((GameObject)Get(game, "_ExitDoor")).activeSelf);
        Run(1.5f);                 // the fifth hat opens the door, the sixth is taken on the way to it
        Release("Move");
        // Walking on through the door ends the game in Success.
        Assert.Equal(BaseMinigame.MiniGameState.Success, game.gameState);
        Run(4f);
        Assert.True(BaseMinigame.getHasWon());
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Press("Interact");
        // Interact on the end screen saves the score of six hats and marks the game as beaten.
        Assert.Equal(6, GlobalSave.Current.GetInt("HatGameCurrentScore"));
        Assert.Equal(1, GlobalSave.Current.GetInt("isHatGameBeaten"));
        Assert.True(AlternativeMusicManager.Instance.HasUnlocked("AltMusicUnlock_HatGame"));
        // The hat game's music unlock opens the music box panel.
        Assert.True(((GameObject)Get(AlternativeMusicManager.Instance, "musicBoxPanel")).activeSelf);
        Press("Interact");         // the music box opens on the game's music
        Assert.Equal("Hat Game", ((TMP_Text)Get(AlternativeMusicManager.Instance, "mainTitleText")).text);
        Press("Interact");
        Assert.False(AlternativeMusicManager.isRewardOngoing);

        // A fixed 3 tickets for the hat game, whatever the score.
        var hatGame = new TicketGiver.ConsistentTicketAmount { ArcadeSceneName = "Minigame_HatGame", amount = 3 };
        Load("Arcade", () => MakeTicketGiver("HatGameTickets", hatGame).gameObject.SetActive(true));
        Run(0.1f);
        Assert.Equal(3, GameSave.Current.GetOwnedAmount("Ticket"));
    }

    [Fact]
    public void AWonBasketBallGamePaysTickets()
    {
        BasketBallMinigame game = null;
        Load("Minigame_BasketBall", () =>
        {
            Essentials();
            var root = Go("BasketBall", null, false);
            var counter = Ui<TextMeshProUGUI>("Counter");
            // The Shown text is a child of the counter.
            Ui<TextMeshProUGUI>("Shown").transform.SetParent(counter.transform, false);
            game = Add<BasketBallMinigame>(root, "MovingHoops", Go("Hoops").AddComponent<HorizontalMover>(), "MovingGauge", Go("Gauge").AddComponent<HorizontalMover>(),
                "BallRB2D", Go("Ball").AddComponent<Rigidbody2D>(), "lbl_counter", counter);
            root.SetActive(true);
        });
        Run(1.5f);
        // Two calls of 3 add up to the six hoops.
        game.AddScore(3);          // the six hoops scored
        game.AddScore(3);
        Run(4f);                   // the game is won and ends: on to the arcade room
        // No rates are given here, so the 5 tickets come from whatever the giver holds for
        // basketball outside these tests' settings.
        Load("Arcade", () => MakeTicketGiver().gameObject.SetActive(true));
        Run(0.1f);
        Assert.Equal(5, GameSave.Current.GetOwnedAmount("Ticket"));
    }

    // A music box of the game's music: until its alternative music is unlocked it shows how to unlock it, then the
    // choice between the two.
    [Fact]
    public void AMusicBoxShowsHowToUnlockItsAlternativeMusicUntilItIsUnlocked()
    {
        AlternativeMusic(null);
        // The box's name is the music's name: the hint text and the unlock call below both use Hat
        // Game.
        var box = Go("Hat Game", null, false);
        var hint = Go("Hint");
        var choice = Ui<TMP_Dropdown>("Music");
        var handler = Add<AltMusicHandler>(box, "inGameTextObject", hint, "inGameText", hint.AddComponent<TextMeshProUGUI>(), "dropdown", choice);
        // Set while the box is still inactive, so the handler has it when it is first enabled.
        handler.altMusicLocation = box;
        box.SetActive(true);
        Assert.Equal("Beat Hat Game to unlock.", hint.GetComponent<TMP_Text>().text);
        // Until the music is unlocked, the dropdown stays hidden and the hint shows how to unlock
        // it.
        Assert.False(choice.gameObject.activeSelf);

        // The box is switched off and on around the unlock, so the handler checks it again when it
        // is re-enabled.
        box.SetActive(false);
        AlternativeMusicManager.UnlockAlternativeMusicPopupOnly("Hat Game");
        box.SetActive(true);
        Assert.True(choice.gameObject.activeSelf);
        Assert.False(hint.activeSelf);
    }

    // The reward for every music unlocked: the music box, then the main panel with the text; the game waits for both.
    [Fact]
    public void TheMainPanelOfTheMusicBoxShowsItsTextAndThenLetsTheGameGoOn()
    {
        var m = AlternativeMusic(null);
        AlternativeMusicManager.DisplayAlternativeMusicMainPanel("All musics unlocked");
        // The game is paused while the reward is shown.
        Assert.Equal(0f, Time.timeScale);
        Press("Interact");
        // The first Interact moves on from the music box to the main panel, which shows the given
        // text.
        Assert.True(((GameObject)Get(m, "mainPanel")).activeSelf);
        Assert.Equal("All musics unlocked", ((TMP_Text)Get(m, "mainTitleText")).text);
        Press("Interact");
        Assert.False(((GameObject)Get(m, "mainPanel")).activeSelf);
        // The second Interact closes the panel and resumes time.
        Assert.Equal(1f, Time.timeScale);
    }

    // The space shooter: the ship below the enemies' row, which is where they appear; they hold still.
    MiniGame_SpaceShooter MakeSpaceShooter(out Rigidbody2D ship)
    {
        var root = Go("SpaceShooter", null, false);
        Add<PauseResume>(Go("Music", root.transform));
        Add<SpaceShooterEnemyAttackManager>(Go("Attacks"));
        var game = root.AddComponent<MiniGame_SpaceShooter>();
        // The ship starts at y = 112, inside its vertical range of 110 to 114 set below.
        ship = Player2D(new Vector2(0, 112));
        // An enemy bullet entering the ship calls PlayerOnHit.
        OnEnter(ship.gameObject, "EnemyBullet", game.PlayerOnHit);
        var enemy = Host.Prefab("Enemy", typeof(BoxCollider2D));
        enemy.tag = "Enemy";
        // Each enemy is 4 wide, covering x = -2 to 2 around its place, which matches the ship's
        // horizontal range.
        enemy.GetComponent<BoxCollider2D>().size = new Vector2(4, 1);
        // With 1 health, one hit destroys an enemy, and each is worth 100.
        var ai = Add<SpaceShooter_Ai>(enemy, "_MaxHealth", 1f, "_ScoreWorth", 100f, "_ProjectileSpeed", 4f,
            "_ProjectileStart", enemy.transform, "_EnemyShootSFX", Add<MixedAudioPlayer>(enemy));
        OnEnter(enemy, "Bullet", ai.OnHit);
        var row = Go("Row");
        // All thirty places are at (0, 117), 5 units above the ship's start, so every enemy
        // appears straight ahead of the ship.
        for (int i = 0; i < 30; i++) Go("Place", row.transform).transform.position = new Vector3(0, 117);
        // The ship's moves are clamped to x = -2 to 2 and y = 110 to 114. Enemy shots hit only
        // Player-tagged objects and the ship's shots only Enemy-tagged ones, and the same enemy
        // serves as the template for all three health levels.
        With(game, "_PlayerRB2D", ship, "_HorizontalMoveSpeed", 0.1f, "_VerticalMoveSpeed", 0.1f,
            "minVertical", 110f, "maxVertical", 114f, "minHorizontal", -2f, "maxHorizontal", 2f, "_Rows", new[] { row.transform },
            "_NorthSpawnPositions", new[] { row.transform.GetChild(0) }, "_AIProjectileTemplate", Shot("EnemyBullet", "Player"),
            "_Enemy1HPTemplate", ai, "_Enemy2HPTemplate", ai, "_Enemy3HPTemplate", ai, "Scorer", Add<ArcadeScoreScript>(Go("Score")),
            "Shooter", Add<ArcadePlayerShooter>(ship.gameObject, "_PlayerProjectileStart", ship.transform, "MoveSpeed", 10f,
                "_PlayerProjectileTemplate", Shot("Bullet", "Enemy")));
        // The end screen is attached last, once the game exists.
        Set(game, "ArcadeEndscreen", Endscreen(game));
        root.SetActive(true);
        return game;
    }

    [Fact]
    public void SpaceShooterScoresTheEnemiesShotDownUntilTheShipIsHit()
    {
        MiniGame_SpaceShooter game = null;
        Rigidbody2D ship = null;
        Load("Minigame_SpaceShooter", () => { Essentials(); game = MakeSpaceShooter(out ship); });
        Run(1f);
        Hold("MinigameLEast");
        Run(0.3f);
        Assert.Equal(0f, ship.position.x);        // not before the game starts
        Release("MinigameLEast");
        // Interact starts the game, after which Move input is read.
        Press("Interact");
        Hold("MinigameLEast");
        Run(0.5f);
        Release("MinigameLEast");
        // Holding east for half a second pushes the ship to the 2 edge, where the clamp stops it.
        Assert.Equal(2f, ship.position.x, 3);     // up to the edge
        Hold("MinigameLWest");
        Run(0.2f);
        Release("MinigameLWest");

        var data = (SpaceShooterGameData)Get(game, "_GameData");
        // How many enemies the first wave spawned, taken from the game's data.
        int firstWave = data.aliveAI;
        Press("HoldBreath");
        Run(1f);
        // Clearing the first wave moves the game on to round 2.
        Assert.Equal(2, data.currentRound);
        // Each enemy is worth 100, so the score is 100 times the first wave's size.
        Assert.Equal(100f * firstWave, data.currentScore);

        Run(6f);                                   // an enemy's shot hits the ship
        Assert.Equal(BaseMinigame.MiniGameState.PlayerDeath, game.gameState);
        // The test expects the points reached before the hit to be kept and the game to count as
        // won, even though it ended in PlayerDeath.
        Assert.Equal(100 * firstWave, BaseMinigame.getPoints());
        Assert.True(BaseMinigame.getHasWon());
        Press("Interact");
        // Interact on the end screen saves the score.
        Assert.Equal(100 * firstWave, GlobalSave.Current.GetInt("SpaceShooterCurrentScore"));
    }

    // The comet shooter: the ship's nose is at the one spawn point, where the comets appear and stay.
    MiniGame_CometShooter MakeCometShooter(out Rigidbody2D ship)
    {
        var root = Go("CometShooter", null, false);
        Add<PauseResume>(Go("Music", root.transform));
        var game = root.AddComponent<MiniGame_CometShooter>();
        // The ship sits at y = 3 and the muzzle 1 above it, at y = 4, which is the spawn point's
        // height, so comets appear right in front of the muzzle.
        ship = Player2D(new Vector2(0, 3));
        OnEnter(ship.gameObject, "Comet", game.PlayerHit);
        var muzzle = Go("Muzzle", ship.transform).transform;
        muzzle.localPosition = new Vector3(0, 1);
        var shots = new List<Rigidbody2D>();
        // Three copies of a shot form the ship's pool.
        for (int i = 0; i < 3; i++) shots.Add(UnityEngine.Object.Instantiate(Shot("Bullet", "Comet")));
        var spawn = Go("Spawn").transform;
        spawn.position = new Vector3(0, 4);
        var parents = new Transform[3];
        for (int size = 0; size < 3; size++)
        {
            parents[size] = Go("Comets" + size).transform;
            // The counts are 20 / (size + 1) with integer division: 20 small, 10 medium and 6
            // large comets, under their own parents.
            for (int i = 0; i < 20 / (size + 1); i++)
            {
                var go = Go("Comet", parents[size], false);
                go.tag = "Comet";
                go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                // Comets are worth 100 / (size + 1): 100 small, 50 medium and about 33.3 large.
                var comet = Add<CometShooter_Comet>(go, "rigidBody", go.AddComponent<Rigidbody2D>(), "_ScoreWorth", 100f / (size + 1));
                comet.rigidBody.gravityScale = 0;
                // _CometSize is set by converting the number into the field's own enum type, which
                // is read from the field's current value.
                Set(comet, "_CometSize", Enum.ToObject(Get(comet, "_CometSize").GetType(), size));
                OnEnter(go, "Bullet", comet.OnHit);
                ((UnityEvent)Get(comet, "_OnHit")).AddListener(go.AddComponent<Vanish>().Now);
            }
        }
        // The ship moves within ±10 on both axes, fires every 0.1 s at speed 10 from the pool, and
        // all comets aim at and spawn from the one spawn point.
        With(game, "_Rb", ship, "_PlayerProjectPool", shots, "_PlayerProjectileStart", muzzle, "_PlayerProjectileStartSpeed", 10f,
            "_ShootCooldownDuration", 0.1f, "_PropulsionIncreaseAmount", 1f, "_PropulsionMaxSpeed", 5f, "_PropulsionCap", 1f,
            "maxHorizontalBound", 10f, "minHorizontalBound", -10f, "maxVerticalBound", 10f, "minVerticalBound", -10f,
            "_SmallCometsParent", parents[0], "_MediumCometsParent", parents[1], "_LargeCometsParent", parents[2], "_CentreTarget", spawn,
            "_AllSpawnPoints", new List<Transform> { spawn }, "_SmallCometExplosionsTemplate", Host.Prefab("Boom").transform,
            "_MediumCometExplosionsTemplate", Host.Prefab("Boom").transform, "_LargeCometExplosionsTemplate", Host.Prefab("Boom").transform,
            "Scorer", Add<ArcadeScoreScript>(Go("Score")));
        // The end screen is attached last, once the game exists.
        Set(game, "ArcadeEndscreen", Endscreen(game));
        root.SetActive(true);
        return game;
    }

    [Fact]
    public void CometShooterBreaksCometsIntoSmallerOnesUntilTheShipCrashes()
    {
        MiniGame_CometShooter game = null;
        Rigidbody2D ship = null;
        Load("Minigame_CometShooter", () => { Essentials(); game = MakeCometShooter(out ship); });
        Run(1f);
        Press("Interact");
        Run(0.1f);
        var data = (CometShooterGameData)Get(game, "_GameData");
        // The first round puts ten comets on the field.
        Assert.Equal(10, data.activeComets);

        Press("HoldBreath");       // eight small comets, and two medium ones that break into three small ones each
        Run(0.6f);
        // Eight small comets at 100 and two medium ones at 50 make 800 + 100 = 900; the two medium
        // ones leave three small comets each, which gives 6 active.
        Assert.Equal(900f, data.currentScore);
        Assert.Equal(6, data.activeComets);

        Press("HoldBreath");
        Run(0.6f);
        // The six small comets add 600, making 1500, and clearing them starts round 2.
        Assert.Equal(1500f, data.currentScore);
        Assert.Equal(2, data.currentRound);

        Hold("Move", new Vector2(0, 1));  // thrust into the next round's comets
        Run(1f);
        Release("Move");
        Assert.Equal(BaseMinigame.MiniGameState.PlayerDeath, game.gameState);
        // The thrust moved the ship up from y = 3 before it hit a comet.
        Assert.True(ship.position.y > 3.1f);
        Assert.Equal(1500, BaseMinigame.getPoints());
        Run(2f);
        Press("Interact");
        Assert.Equal(1500, GlobalSave.Current.GetInt("CometShooterCurrentScore"));
    }

    // Road crossing: the player starts below a lane that one car drives along; three tables wait at the top row.
    MiniGame_RoadCrossing MakeRoadCrossing(out Transform player)
    {
        var root = Go("RoadCrossing", null, false);
        Add<PauseResume>(Go("Music", root.transform));
        var game = root.AddComponent<MiniGame_RoadCrossing>();
        // The player starts at (0, 58), one row below the lane at y = 59.
        var body = Player2D(new Vector2(0, 58));
        player = body.transform;
        var car = Host.Prefab("Car", typeof(BoxCollider2D));
        // The car is a trigger, so it reports touching the player instead of pushing it.
        car.GetComponent<BoxCollider2D>().isTrigger = true;
        // Moving at 2 from x = -10, the car reaches x = 0 after about 5 s.
        var drive = Add<RoadCrossing_ObstacleNew>(car, "moveSpeed", 2f, "detectByTag", true, "tagToDetect", "Player");
        ((UnityEvent)Get(drive, "OnTriggerEnter")).AddListener(drive.PlayerHit);
        // The spawner starts off, and its 100 s spawn time is longer than any wait in the test.
        var spawner = Add<RoadCrossing_ObstacleSpawner>(Go("Spawner"), "isSpawning", false, "obstacles", car,
            "spawnPoint", Box2D("From", new Vector2(-10, 59), Vector2.zero).transform, "target", Box2D("To", new Vector2(12, 59), Vector2.zero).transform,
            "spawnTime", new FloatRange(100, 100));
        var tables = new List<Transform>();
        // Tables at x = -2, 0 and 2 on row y = 62, four rows above the start, all hidden until the
        // game lays some of them.
        for (int i = -1; i <= 1; i++)
        {
            Transform table = null;
            // Touching a table reports the delivery and then marks that table as blocked; the
            // variable is declared first so the lambda can name its own table.
            table = Box2D("Table", new Vector2(2 * i, 62), new Vector2(0.8f, 0.8f), () => { game.TargetReached(); game.AddBlockedTransform(table); }).transform;
            table.gameObject.SetActive(false);
            tables.Add(table);
        }
        // Each Move press moves 1 unit, x is clamped to ±4, and the timer is 20 s at the single
        // level's speed of 1.
        With(game, "_Player", player, "_PlayerColl", body.gameObject.AddComponent<CapsuleCollider2D>(), "_PlayerMovementDistance", 1f,
            "MaxXLimit", 4f, "MinXLimit", -4f, "_GameTimerLength", 20f, "_GameTimerSpeedsByLevel", new[] { 1f },
            "spawnersToActivateByLevel", new[] { spawner }, "deactivateByLevel", new[] { Go("Barrier") }, "_Pizzas", tables,
            "Scorer", Add<ArcadeScoreScript>(Go("Score")));
        Set(game, "ArcadeEndscreen", Endscreen(game));
        root.SetActive(true);
        return game;
    }

    /// <summary>
    /// Each press is followed by 0.06 s of frames, so successive presses count as separate steps.
    /// </summary>
    void Step(Vector2 direction, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Press("Move", direction);
            Run(0.06f);
        }
    }

    [Fact]
    public void RoadCrossingDeliversPizzasToTheTablesUntilACarHitsThePlayer()
    {
        MiniGame_RoadCrossing game = null;
        Transform player = null;
        Load("Minigame_RoadCrossing", () => { Essentials(); game = MakeRoadCrossing(out player); });
        Run(0.5f);
        Press("Interact");
        Run(1f);
        // The two tables the game laid out this level.
        var first = game.spawnedPizzaGoals[0];
        var second = game.spawnedPizzaGoals[1];
        Assert.Equal(2, game.spawnedPizzaGoals.Count);

        // Two steps of half the table's x reach its column: for a table at x = 2 each step is (1,
        // 0). Four steps up then go from y = 58 to 62.
        Step(new Vector2(first.position.x / 2, 0), 2);
        Step(Vector2.up, 4);
        Assert.Equal(new Vector3(0, 58), player.position);   // delivered: back to the start
        Step(new Vector2(first.position.x / 2, 0), 2);
        Step(Vector2.up, 4);
        // The second climb stops at y = 61, below the table already served.
        Assert.Equal(61f, player.position.y);                // the served table is closed
        Step(new Vector2((second.position.x - first.position.x) / 4, 0), 2);
        Step(Vector2.up);
        var data = (RoadCrossingGameData)Get(game, "_GameData");
        // Both tables have been served, which makes 200.
        Assert.Equal(200f, data.currentScore);

        Run(1f);                                              // a new level lays two new tables
        // The next level lays two fresh tables.
        Assert.Equal(2, data.pizzasActive);
        Step(Vector2.up);                                     // and the player waits on the lane for the car
        Run(4f);
        Assert.Equal(BaseMinigame.MiniGameState.PlayerDeath, game.gameState);
        // The points at the hit are kept, and the end screen's Interact saves them.
        Assert.Equal(200, BaseMinigame.getPoints());
        Run(2f);
        Press("Interact");
        Assert.Equal(200, GlobalSave.Current.GetInt("RoadCrossingCurrentScore"));
    }

    // The slidey pieces puzzle: nine pieces, laid out in a shuffled but solvable order.
    MiniGame_SlideyPiecesPuzzle MakeSlidey()
    {
        var root = Go("Slidey", null, false);
        var game = root.AddComponent<MiniGame_SlideyPiecesPuzzle>();
        // Each tile is a prefab with a child that holds the piece's image.
        var tile = Host.Prefab("Tile", typeof(RectTransform));
        new GameObject("Piece", typeof(RectTransform)).transform.SetParent(tile.transform, false);
        tile.transform.GetChild(0).gameObject.AddComponent<Image>();
        var grid = new GameObject("Grid", typeof(RectTransform));
        grid.AddComponent<GridLayoutGroup>();
        var sprites = new List<Sprite>();
        // Nine sprites, one for each place on the 3 × 3 board.
        for (int i = 0; i < 9; i++) sprites.Add(new Sprite());
        // The grid parent, the selector and the timer are what the puzzle builds and moves its
        // tiles with.
        With(game, "_GridImages", sprites, "_GridTilePrefab", tile, "_GridParent", grid.GetComponent<RectTransform>(),
            "_TileSelector", new GameObject("Selector", typeof(RectTransform)).GetComponent<RectTransform>(), "timerRef", Add<MiniGame_SlideyTimer>(Go("Timer")));
        Set(game, "ArcadeEndscreen", Endscreen(game));
        root.SetActive(true);
        return game;
    }

    // The board as the puzzle holds it: for each place, row by row, the number of the piece on it; 8 is the gap.
    static string Board(MiniGame_SlideyPiecesPuzzle game)
    {
        // Nine characters, one for each place in row order; index = (Y - 1) × 3 + (X - 1).
        var board = new char[9];
        foreach (var tile in (IEnumerable)Get(game, "_GridTiles"))
        {
            object at = Get(tile, "tileLocation");
            // A tile's piece number comes from where it belongs: CorrectX 2 and CorrectY 3 give (3
            // - 1) × 3 + 2 - 1 = 7. The empty tile is 8.
            int piece = (bool)Get(tile, "isEmptyTile") ? 8 : ((int)Get(at, "CorrectY") - 1) * 3 + (int)Get(at, "CorrectX") - 1;
            // The digit is stored at the tile's current place, so a solved board reads 012345678.
            board[((int)Get(at, "Y") - 1) * 3 + (int)Get(at, "X") - 1] = (char)('0' + piece);
        }
        return new string(board);
    }

    // The shortest solution: the places the gap moves to, one slide each.
    static List<int> Solve(string start)
    {
        // Breadth-first search over board strings, in which from maps each board reached to the
        // board it came from. If the solved board can't be reached, the queue runs dry and Dequeue
        // throws.
        var from = new Dictionary<string, string> { [start] = null };
        var queue = new Queue<string>(new[] { start });
        while (!from.ContainsKey("012345678"))
        {
            string board = queue.Dequeue();
            // The gap's place decides the moves.
            int gap = board.IndexOf('8');
            // Up and down are ±3, and left and right are allowed only away from the edge columns,
            // with -1 marking no move: a gap at 3 gives 0, 6, -1 and 4.
            foreach (int next in new[] { gap - 3, gap + 3, gap % 3 > 0 ? gap - 1 : -1, gap % 3 < 2 ? gap + 1 : -1 })
            {
                if (next < 0 || next > 8) continue;
                var b = board.ToCharArray();
                (b[gap], b[next]) = (b[next], '8');
                // TryAdd keeps only the first path to each board, which in breadth-first order is
                // a shortest one.
                if (from.TryAdd(new string(b), board)) queue.Enqueue(new string(b));
            }
        }
        var gaps = new List<int>();
        // Walking back from the solved board, each step inserts the gap's place at the front; the
        // result lists, in order, the places the gap moves to, without the start.
        for (string b = "012345678"; b != start; b = from[b]) gaps.Insert(0, b.IndexOf('8'));
        return gaps;
    }

    // Moves the selector onto the place with the player's Move input; pressed towards the gap, it jumps over it.
    void Select(MiniGame_SlideyPiecesPuzzle game, int place)
    {
        // Eight moves are enough to cross a 3 × 3 board, even with the detour around the gap.
        for (int i = 0; i < 8; i++)
        {
            object at = Get(game, "_SelectorCoordinates");
            // The selector's coordinates are 1-based, so they are turned into 0-based x and y.
            int x = (int)Get(at, "X") - 1, y = (int)Get(at, "Y") - 1, gap = Board(game).IndexOf('8');
            // The signs say which way the selector still has to go on each axis.
            int dx = Math.Sign(place % 3 - x), dy = Math.Sign(place / 3 - y);
            if (dx == 0 && dy == 0) return;
            // Horizontal moves come first, but when the target is diagonal and the side step would
            // land on the gap, the selector goes vertically instead, so it isn't carried over the
            // gap.
            bool across = dx != 0 && (dy == 0 || y * 3 + x + dx != gap);
            // Up on Move (positive y) lowers the row index, hence -dy.
            Press("Move", across ? new Vector2(dx, 0) : new Vector2(0, -dy));
        }
    }

    [Fact]
    public void SlideyPuzzleIsSolvedByTheSelectorAndSlides()
    {
        MiniGame_SlideyPiecesPuzzle game = null;
        Load("Minigame_SlideyPuzzle", () => { Essentials(); game = MakeSlidey(); });
        Run(0.6f);
        Press("Interact");
        Run(0.6f);
        // The board as it stands after the game has shuffled it.
        string shuffled = Board(game);
        Assert.NotEqual("012345678", shuffled);
        // The shuffle leaves the gap in the last place.
        Assert.Equal('8', shuffled[8]);

        // For each place the gap moves to, the selector is put on the piece there and HoldBreath
        // slides it into the gap.
        foreach (int place in Solve(shuffled))
        {
            Select(game, place);
            Press("HoldBreath");
            Run(0.2f);
        }
        // The slides bring the board back to the solved order.
        Assert.Equal("012345678", Board(game));
        Run(5f);
        Assert.True(BaseMinigame.getHasWon());
        Run(2f);
        Press("Interact");
        Assert.Equal(1, GlobalSave.Current.GetInt("isSlideyPuzzleBeaten"));
        Press("Interact");         // the music box reward, then its panel, close
        Press("Interact");
        Assert.False(AlternativeMusicManager.isRewardOngoing);
    }

    // Whack-a-mole: two holes, a mole in each, and three lives.
    WhackAMoleMinigame MakeWhackAMole()
    {
        var root = Go("WhackAMole", null, false);
        // MoleInformation is a private nested type, so it is found by reflection, and an array of
        // exactly that type is built for the field.
        var moleType = typeof(WhackAMoleMinigame).GetNestedType("MoleInformation", BindingFlags.NonPublic);
        var moles = Array.CreateInstance(moleType, 2);
        // The hole names decide which input Whack presses for each mole.
        string[] holes = { "Hole-Left-N", "Hole-Right-S" };
        for (int i = 0; i < 2; i++)
        {
            var mole = Activator.CreateInstance(moleType);
            var hole = new GameObject(holes[i], typeof(RectTransform));
            // The mole's image sits under its hole, so Whack can read the hole's name from the
            // image's parent.
            Set(mole, "Image", new GameObject("Mole", typeof(RectTransform)).AddComponent<Image>());
            ((Image)Get(mole, "Image")).transform.SetParent(hole.transform, false);
            Set(mole, "goodWhackSound", Add<MixedAudioPlayer>(hole));
            Set(mole, "badWhackSound", Add<MixedAudioPlayer>(hole));
            moles.SetValue(mole, i);
        }
        // Three life images, one per life.
        var game = Add<WhackAMoleMinigame>(root, "MoleInformations", moles, "MoleSprites", new[] { new Sprite() }, "CMoleSprites", new[] { new Sprite() },
            "LivesUI", new[] { Ui<Image>("Life"), Ui<Image>("Life"), Ui<Image>("Life") });
        root.SetActive(true);
        return game;
    }

    // Plays as a player who sees the moles come up: whacks each mole, or only those without a child.
    void Whack(WhackAMoleMinigame game, bool children, float seconds)
    {
        // Every 0.05 s, each mole that is up and not yet whacked gets a press.
        for (float t = 0; t < seconds; t += 0.05f)
        {
            foreach (var mole in (IEnumerable)Get(game, "MoleInformations"))
                if ((bool)Get(mole, "IsActive") && !(bool)Get(mole, "IsWhacked") && (children || !(bool)Get(mole, "HasChild")))
                    Press(((Image)Get(mole, "Image")).transform.parent.name == "Hole-Left-N" ? "MinigameLNorth" : "MinigameRSouth");
            Run(0.05f);
        }
    }

    [Fact]
    public void WhackAMoleIsWonBySparingTheChildrenAndLostByHittingThem()
    {
        WhackAMoleMinigame game = null;
        Load("Minigame_WhackAMole", () => { Essentials(); game = MakeWhackAMole(); });
        Run(1f);
        Press("Select");           // the instructions are read
        Whack(game, false, 19f);   // the instructions go, and the 15 s round
        // No child was hit, so all three lives remain.
        Assert.Equal(3, (int)Get(game, "lives"));
        Assert.True((int)Get(game, "enemyMoleKilled") > 3);
        // Every enemy mole that appeared was whacked.
        Assert.Equal(Get(game, "enemyMoleSpawnedTotal"), Get(game, "enemyMoleKilled"));
        var won = game;
        Run(8f);                   // the game ends and the cabinet's scene comes back
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        Assert.NotSame(won, game);

        // The lists are emptied so that only the second game's results are checked below.
        GameSave.Current.TasksCompleted.Clear();
        GameSave.Current.EventsCompleted.Clear();
        Press("Select");           // this time every child is hit too
        Whack(game, true, 12f);
        // Hitting the children took all three lives, and the game stops taking input.
        Assert.Equal(0, (int)Get(game, "lives"));
        Assert.False((bool)Get(game, "inputReadyToProcess"));
        Run(8f);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
        // The lost game records the event but not the task.
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    [Fact]
    public void WhackAMolesRoundLastsFifteenSeconds()
    {
        WhackAMoleMinigame game = null;
        Load("Minigame_WhackAMole", () => { Essentials(); game = MakeWhackAMole(); });
        Run(1f);
        Press("Select");
        Whack(game, false, 3.8f);  // the instructions go, and the round starts
        // The round's timer image, whose fill shows the time that is left.
        var timer = (Image)Get(game, "ImageTimer");
        Whack(game, false, 12f);
        // About 12 s into the 15 s round, 3 / 15 = 0.2 of the fill is left.
        Assert.Equal(0.2f, timer.fillAmount, 1);
        Whack(game, false, 2.5f);
        // After 14.5 s the fill is near 0, one decimal place being the precision.
        Assert.Equal(0f, timer.fillAmount, 1);
    }

    // Bowling: the ball's slider sweeps a wide lane, the goal a narrow one; a strike needs them lined up.
    BowlingBallMinigame MakeBowling(out HorizontalMover slider, out HorizontalMover goal)
    {
        var root = Go("Bowling", null, false);
        // The slider sweeps -2 to 2 at speed 0.7 and the goal sweeps -1 to 1 at 0.3; a strike
        // needs them within 0.1 of each other.
        slider = Add<HorizontalMover>(Go("Slider"), "moveSpeed", 0.7f, "areaOfMovement", new FloatRange(-2, 2));
        goal = Add<HorizontalMover>(Go("Goal"), "moveSpeed", 0.3f, "areaOfMovement", new FloatRange(-1, 1));
        var game = Add<BowlingBallMinigame>(root, "Slider", slider, "Goal", goal, "AcceptableRange", new FloatRange(-0.1f, 0.1f),
            "ThrowLeftFails", new[] { Go("Left", null, false) }, "ThrowRightFails", new[] { Go("Right", null, false) });
        root.SetActive(true);
        return game;
    }

    [Fact]
    public void BowlingStrikesWhenTheBallStopsOverTheGoal()
    {
        BowlingBallMinigame game = null;
        HorizontalMover slider = null, goal = null;
        Load("Minigame_Bowling", () => { Essentials(); game = MakeBowling(out slider, out goal); });
        Run(1.5f);
        Press("Select");           // the prompt
        Run(3.1f);
        // Waits up to 200 frames (4 s) for the slider to pass within 0.05 of the goal.
        for (int i = 0; i < 200 && Mathf.Abs(slider.transform.localPosition.x - goal.transform.localPosition.x) > 0.05f; i++) Run(0.02f);
        Press("Select");
        Run(0.1f);
        // Letting go of the ball stops both movers.
        Assert.False(slider.DoMove || goal.DoMove);
        Assert.True(((GameObject)Get(game, "ThrowPerfect")).activeSelf);
        Run(7f);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);

        GameSave.Current.TasksCompleted.Clear();
        Run(2f);                   // the scene comes back; this time the ball is let go far from the goal
        Press("Select");
        Run(3.1f);
        // This time the wait is for the two to be at least 1 apart, outside the ±0.1 range.
        for (int i = 0; i < 200 && Mathf.Abs(slider.transform.localPosition.x - goal.transform.localPosition.x) < 1; i++) Run(0.02f);
        Press("Select");
        Run(0.1f);
        Assert.False(((GameObject)Get(game, "ThrowPerfect")).activeSelf);
        Run(7f);
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
        // The missed throw still records the event but not the task.
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
    }

    // Party cleanup: two rooms of two items each; the player walks right through them.
    PartyCleanupGame MakePartyCleanup(out Rigidbody2D player)
    {
        var root = Go("PartyCleanup", null, false);
        var game = root.AddComponent<PartyCleanupGame>();
        // Tagged MainCamera so Camera.main finds it.
        var camera = Go("Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        player = Player2D(Vector2.zero);
        var rooms = new List<PC_Room>();
        for (int r = 0; r < 2; r++)
        {
            // The first room spans x = -5 to 3 and the second x = 5 to 13, each a trigger 8 wide
            // and 4 high.
            var room = Box2D("Room", new Vector2(10 * r - 1, 0), new Vector2(8, 4));
            room.GetComponent<BoxCollider2D>().isTrigger = true;
            Add<PC_ColliderEvent>(room);
            var cleanup = Add<PC_Room>(room, "requiredCleanup", 2);
            ((UnityEvent)Get(cleanup, "onFinishedCleanup")).AddListener(r == 0 ? game.NextStage : game.GameIsDone);
            for (int i = 1; i <= 2; i++)
            {
                GameObject item = null;
                // Items at x = 1 and 2 in the first room and 11 and 12 in the second; touching one
                // passes it to its room's CleanUp.
                item = Box2D("Item", new Vector2(10 * r + i, 0), new Vector2(0.5f, 0.5f), () => cleanup.CleanUp(item));
            }
            rooms.Add(cleanup);
        }
        // The player moves 0.5 at each 0.1 s beat.
        With(game, "playerRb2D", player, "playerInitialSpeed", 0.5f, "playerMoveInterval", 0.1f, "rooms", rooms,
            "onFinishAnyStageWait", 0.5f, "onFinishGameDoneWait", 0.5f, "onGlitchWait", 0.5f);
        root.SetActive(true);
        return game;
    }

    [Fact]
    public void PartyCleanupClearsRoomAfterRoomAndPaysNoTickets()
    {
        PartyCleanupGame game = null;
        Rigidbody2D player = null;
        Load("Minigame_PartyCleanup", () => { Essentials(); game = MakePartyCleanup(out player); });
        Hold("Move", new Vector2(1, 0));
        Run(0.5f);
        Assert.Equal(0f, player.position.x);      // not before the game starts
        Press("Select");
        Hold("Move", new Vector2(1, 0));
        Run(0.3f);
        // Movement comes in whole steps of 0.5, so x is a multiple of 0.5.
        Assert.True(player.position.x > 0 && player.position.x % 0.5f == 0);   // a step of its speed at each beat
        Run(0.85f);                               // the first room is cleaned up: on to the second one
        // Once the first room is cleaned, the player is at the second room, x = 9 or beyond.
        Assert.True(player.position.x >= 9);
        Run(0.5f);
        Assert.Equal(BaseMinigame.MiniGameState.Success, game.gameState);
        float x = player.position.x;
        Run(0.3f);
        // After Success, the player stops moving.
        Assert.Equal(x, player.position.x);
        Run(1f);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);

        TicketGiver giver = null;
        Load("Arcade", () => (giver = MakeTicketGiver()).gameObject.SetActive(true));
        Run(0.1f);
        // The giver shows neither lose nor cancel and pays nothing, so this game earns no tickets.
        Assert.False(((GameObject)Get(giver, "lose")).activeSelf || ((GameObject)Get(giver, "cancel")).activeSelf);
        Assert.Equal(0, GameSave.Current.GetOwnedAmount("Ticket"));
    }

    // Guard duty: the guard, a candy table on the way to an animatronic, and the manager of the animatronics.
    GuardDutyMinigamePlayerBehaviour MakeGuardDuty(out GameObject animatronic)
    {
        var body = Player2D(Vector2.zero);
        // The guard is switched off while its components are added, and switched on again at the
        // end of the builder.
        body.gameObject.SetActive(false);
        body.gameObject.AddComponent<Animator>();
        var guard = Add<GuardDutyMinigamePlayerBehaviour>(body.gameObject, "_playerRB", body, "speed", 3f,
            "candySpriteRenderer", body.gameObject.AddComponent<SpriteRenderer>(), "candySprites", new List<Sprite> { new Sprite() });
        // The candy table is at x = 1 and the animatronic at x = 2.5, so a guard walking right
        // from x = 0 passes the table first.
        var table = Box2D("Candy", new Vector2(1, 0), new Vector2(0.5f, 0.5f));
        animatronic = Box2D("Animatronic", new Vector2(2.5f, 0), new Vector2(0.5f, 0.5f));
        (table.tag, animatronic.tag) = ("Item", "Enemy");
        // Both are triggers, so the guard walks through them.
        table.GetComponent<Collider2D>().isTrigger = animatronic.GetComponent<Collider2D>().isTrigger = true;
        animatronic.AddComponent<SpriteRenderer>();
        animatronic.transform.SetParent(Go("Animatronics").transform);
        // The manager gets the animatronics' parent.
        Add<AnimatronicsManagerGuardDuty>(Go("Manager"), "animatronicsParent", animatronic.transform.parent.gameObject);
        body.gameObject.SetActive(true);
        return guard;
    }

    [Fact]
    public void GuardDutyCandyCalmsAnAnimatronicUntilTheGuardTiresOut()
    {
        GuardDutyMinigamePlayerBehaviour guard = null;
        GameObject animatronic = null;
        Load("Minigame_GuardDuty", () => { Essentials(); guard = MakeGuardDuty(out animatronic); });
        var candy = (GameObject)Get(guard, "candyGameObject");
        var manager = AnimatronicsManagerGuardDuty.Instance;
        Run(0.1f);
        // Each animatronic starts as getting_irritated.
        Assert.Equal(AnimatronicsManagerGuardDuty.AnimatronicsStatus.getting_irritated, manager.animatronicsState[animatronic]);
        Hold("Move", new Vector2(1, 0));
        Run(0.5f);
        Assert.True(candy.activeSelf);            // picked up at the table
        Run(0.9f);
        Release("Move");
        Assert.False(candy.activeSelf);           // and given to the animatronic, which calms down
        // Waits up to 100 frames (2 s) for the animatronic to calm down.
        for (int i = 0; i < 100 && manager.animatronicsState[animatronic] != AnimatronicsManagerGuardDuty.AnimatronicsStatus.relaxed; i++) Run(0.02f);
        Assert.Equal(AnimatronicsManagerGuardDuty.AnimatronicsStatus.relaxed, manager.animatronicsState[animatronic]);

        Run(3f);                                  // the guard tires out: game over
        // After the guard tires, the game-over glitch shows, and the event is recorded a few
        // seconds later.
        Assert.True(((GameObject)Get(manager, "gameOverGlitch")).activeSelf);
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
        Run(4f);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
        Assert.False(BaseMinigame.getHasWon());
    }

    /// <summary>
    /// An animation of the given name with one direction made of that many empty frames.
    /// </summary>
    static CustomAnimator.AnimationAction Action(string name, int frames, bool loop)
    {
        var action = new CustomAnimator.AnimationAction { name = name, loop = loop };
        action.directions.Add(new CustomAnimator.ActionDirection { frames = new Sprite[frames] });
        return action;
    }

    // The infinite runner: Oswald runs at x = 0 while obstacles come from the right along the floor.
    InfiniteRunnerMinigame MakeRunner(out Transform oswald)
    {
        var root = Go("Runner", null, false);
        oswald = Go("Oswald", null, false).transform;
        oswald.gameObject.AddComponent<SpriteRenderer>();
        // Oswald's actions: a 4-frame running loop, a 12-frame jump and a 4-frame trip, starting
        // with the run.
        Add<VFXPlayer>(oswald.gameObject, "startAction", "default_run", "actions", new List<CustomAnimator.AnimationAction>
            { Action("default_run", 4, true), Action("default_jumping", 12, false), Action("default_tripandfall", 4, false) });
        oswald.gameObject.SetActive(true);
        var obstacle = Host.Prefab("Obstacle", typeof(RunnerMinigameHook));
        var box = Go("Box", obstacle.transform);
        box.tag = "Player";
        // The trigger box on each obstacle, 0.6 long, 1 high and 10 wide, moves with the obstacle.
        var trigger = Add<TargetBoxProximityTrigger>(box, "triggerLength", 0.6f, "triggerHeight", 1f, "triggerWidth", 10f, "isMoving", true);
        trigger.onTriggerEnter.AddListener(obstacle.GetComponent<RunnerMinigameHook>().OswaldGetHit);   // as the prefab wires it
        var scroll = Go("Parallax");
        // The floor scrolls at speed 5 between -5 and 10.
        var floor = Add<ParallaxScroll>(Go("Floor", scroll.transform), "scrollSpeed", 5f, "panelLimits", new FloatRange(-5, 10));
        var adjust = Go("Adjust", null, false);
        // The game lasts 8 s, with an obstacle every 1.5 s.
        return Add<InfiniteRunnerMinigame>(root, "Oswald", oswald, "Bonnie", Go("Bonnie").transform, "MinigameDuration", 8f,
            "ObstacleSpawnTimer", new FloatRange(1.5f, 1.5f), "ObstaclePrefabs", new[] { obstacle }, "ParallaxScrollManager", Add<ParallaxScrollManager>(scroll),
            "ParallaxFloorScroller", floor, "AdjustPositionPlayer", Add<AutoPositionTween>(adjust, "tweenOnCall", true),
            "AdjustPositionPlayerv2", Add<AutoPositionTween>(adjust, "tweenOnCall", true), "GetCaptured", Go("Captured", null, false), "ObstaclesHolder", Go("Obstacles"));
    }

    [Fact]
    public void InfiniteRunnerIsWonByJumpingTheObstaclesAndLostByTrippingTwice()
    {
        InfiniteRunnerMinigame game = null;
        Transform oswald = null;
        Load("Minigame_Runner", () => { Essentials(); (game = MakeRunner(out oswald)).gameObject.SetActive(true); });
        Run(0.1f);
        game.SetReady();           // the intro's end
        Run(3.9f);                 // the first obstacle trips Oswald
        // The first trip costs one life, leaving 1.
        Assert.Equal(1, game.CURRENT_LIFE);
        Press("MinigameJump");
        Run(0.5f);
        Assert.Equal(0f, oswald.localPosition.y);   // no jumping while he gets up
        game.SetReady();
        Run(1.5f);
        // The second trip leaves 0 lives, and Oswald is captured.
        Assert.Equal(0, game.CURRENT_LIFE);
        Assert.True(((GameObject)Get(game, "GetCaptured")).activeSelf);

        Load("Minigame_Runner", () => { Essentials(); (game = MakeRunner(out oswald)).gameObject.SetActive(true); });
        Run(0.1f);
        game.SetReady();
        float highest = 0;
        for (int i = 0; i < 500 && !((GameObject)Get(game, "GetWin")).activeSelf; i++)
        {
            foreach (Transform o in ((GameObject)Get(game, "ObstaclesHolder")).transform)
                if (o.position.x > 0.8f && o.position.x < 1.6f && game.IsReadyToJump) Press("MinigameJump");
            Run(0.02f);
            highest = Mathf.Max(highest, oswald.localPosition.y);
        }
        Assert.True(((GameObject)Get(game, "GetWin")).activeSelf);
        // No obstacle tripped him, so both lives remain.
        Assert.Equal(2, game.CURRENT_LIFE);
        // The highest point shows that real jumps happened, above 1.9.
        Assert.True(highest > 1.9f);
        game.DoEndGameViaMinigame();   // the win's cinematic ends
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
    }
}
