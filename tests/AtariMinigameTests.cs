/*
 * Each fixture builds one minigame from plain objects, colliders and field values set through the
 * test helpers, readies it, and then runs it frame by frame. Input presses are simulated, and
 * positions are read each frame to decide when to press. The checks fall on what each game hands
 * on at its end: the win or lose scene loaded, the lives label, and the save's completed lists, or
 * for the shmup the success and failure events it raises. Every builder except the shmup's starts
 * from a new save. The creaky door and the shmup have no ready call.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The Atari and Lorvetia platform minigames, the creaky door and the shmup: each is played through GameInput to its
// win or its loss, which it hands on. (The generator's test needs the night's world: it is in AnimatronicTests.)
public class AtariMinigameTests : MinigameTest
{
    // A box of the given size at a place under the parent, solid or a trigger, on a layer and with a tag.
    static GameObject Box(string name, Transform parent, Vector3 at, Vector2 size, bool trigger = false, string layer = "Default", string tag = "Untagged")
    {
        // With a parent the box goes under it; with none it is made through Host.Prefab, which is
        // how the obstacle template is built.
        var go = parent ? Inactive(name, parent) : Host.Prefab(name);
        go.transform.position = at;
        // LayerMask.NameToLayer gives -1 for a name the project does not define, so the layer
        // names passed here must exist.
        go.layer = LayerMask.NameToLayer(layer);
        go.tag = tag;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    // The grey girl: a 0.1 square body standing at the origin on a floor, her feet at her bottom.
    static GameObject Girl(Transform parent)
    {
        // The floor is centred at y -0.5 and is 1 tall, so its top is at y 0. The girl's 0.1 box
        // centred at 0.05 spans 0 to 0.1, so she starts resting on it.
        Box("Floor", parent, new Vector3(0f, -0.5f), new Vector2(20f, 1f), layer: "Floor");
        var girl = Box("GreyGirl", parent, new Vector3(0f, 0.05f), new Vector2(0.1f, 0.1f));
        girl.AddComponent<Rigidbody2D>();
        girl.AddComponent<CustomAnimator>();
        // The feet box is 0.1 wide and 0.02 tall; moved to local y -0.05 below, it sits centred on
        // her bottom edge where she meets the floor top.
        Fields(Add<PlatformerFeet>("Feet", girl.transform), ("size", new Vector3(0.1f, 0.02f)));
        girl.transform.Find("Feet").localPosition = new Vector3(0f, -0.05f);
        return girl;
    }

    // Lorvetia Electrocution on its shipped settings: a 0.1 obstacle each second from two units right of the girl,
    // sliding left at a unit a second to an end two units left; an obstacle that touches her costs a life. The
    // spawner starts before the game, which hands it the first level's settings.
    ElectrocutionMain MakeElectrocution(out GameObject girl, out Transform obstacles)
    {
        NewSave();
        MakeSceneEssentials("ElectrocutionWin", "ElectrocutionLose");
        MakeInput("Move", "MinigameJump");
        var root = Inactive("Electrocution");
        var spawner = Add<ObstacleSpawner>("Spawner", root.transform);
        var game = root.AddComponent<ElectrocutionMain>();
        girl = Girl(root.transform);
        // A trigger on the girl, filtered to the Obstacle tag, calls the game's RemoveLife on each
        // contact.
        var hit = girl.AddComponent<OnTriggerEnter2DEvent>();
        Fields(hit, ("detectByTag", true), ("tagToDetect", "Obstacle"));
        ((UnityEvent)Get(hit, "OnTriggerEnter")).AddListener(game.RemoveLife);

        obstacles = spawner.transform;
        // All three obstacle sizes share one template: a 0.1 trigger tagged Obstacle, so the
        // girl's filter catches whichever size the spawner picks.
        var prefab = Box("Obstacle", null, Vector3.zero, new Vector2(0.1f, 0.1f), true, tag: "Obstacle");
        var end = prefab.AddComponent<TargetProximityTrigger>();
        end.MaxDistance = 0.5f;
        // The template's own proximity trigger, at 0.5, calls Obstacle.ReachedEnd.
        end.onTriggerEnter.AddListener(prefab.AddComponent<Obstacle>().ReachedEnd);
        Fields(spawner, ("electrocutionMain", game), ("SmallObstacle", prefab), ("MediumObstacle", prefab), ("LargeObstacle", prefab),
            ("SpawnPosition", Inactive("Spawn", root.transform).transform), ("EndPosition", Inactive("End", root.transform).transform), ("ObstacleParent", obstacles));
        // Spawn at x 2 and End at x -2 make a four-unit run. With both boxes 0.05 wide on each
        // side, an obstacle first overlaps the girl when its centre reaches x 0.1.
        root.transform.Find("Spawn").position = new Vector3(2f, 0f);
        root.transform.Find("End").position = new Vector3(-2f, 0f);
        Fields(game, ("GreyGirlObject", girl), ("Spawner", spawner), ("LivesLabel", Add<TextMeshProUGUI>("Lives", root.transform)), ("StrLives", "Lives"),
            ("CinematicWin", "ElectrocutionWin"), ("CinematicLose", "ElectrocutionLose"), ("GreyGirlIdleAnim", "Idle"), ("GreyGirlMoveAnim", "Walk"), ("GreyGirlJumpAnim", "Jump"));
        root.SetActive(true);
        // Ten frames pass with the spawner live before SetIsReady, so it starts before the game
        // hands it the first level's settings.
        Host.Frames(10, Dt);
        game.SetIsReady(true);
        return game;
    }

    [Fact]
    public void ElectrocutionIsWonByJumpingEveryObstacleThroughTheThreeLevels()
    {
        var game = MakeElectrocution(out var girl, out var obstacles);
        int jumps = 0;
        for (int level = 1; level <= 3; level++)
        {
            Assert.False(IsLoaded("ElectrocutionWin"));
            for (int i = 0; i < 300; i++)
            {
                // This is the nearest obstacle still to the girl's right, or 9 when there is none;
                // obstacles that have passed x 0 are ignored.
                float next = obstacles.Cast<Transform>().Select(o => o.position.x).Where(x => x > 0f).DefaultIfEmpty(9f).Min();
                // She jumps when that obstacle is within 0.22 of her centre and she stands near
                // her resting y of 0.05, so no press is made in mid-air.
                if (next < 0.22f && girl.transform.position.y < 0.06f)
                {
                    jumps++;
                    Press("MinigameJump");
                    Release("MinigameJump");
                }
                Host.Frame(Dt);
            }
            // Each level runs 300 frames, and the spawner has been making one obstacle a second
            // throughout, so 3 to 5 are expected to be alive at the end.
            Assert.InRange(obstacles.childCount, 3, 5);
            game.NextLevel();
            Host.Frame(Dt);
            // After levels 1 and 2, NextLevel must empty the obstacle parent within a frame. After
            // level 3 it ends the game, so the count is not checked then.
            Assert.True(level == 3 || obstacles.childCount == 0);
        }
        // Seventy frames give the fader time to load the win scene.
        Host.Frames(70, Dt);

        // Three levels of about five obstacles each give 12 to 15 jumps, one per obstacle.
        Assert.InRange(jumps, 12, 15);
        Assert.Equal("Lives: 3", ((TMP_Text)Get(game, "LivesLabel")).text);
        Assert.True(IsLoaded("ElectrocutionWin"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    [Fact]
    public void ElectrocutionIsLostAtTheThirdObstacleThatTouchesTheGirl()
    {
        var game = MakeElectrocution(out _, out _);
        var label = (TMP_Text)Get(game, "LivesLabel");
        int frames = 0;
        // The cap of 600 frames makes a game that never ends fail the range check below instead of
        // looping forever.
        while (!IsLoaded("ElectrocutionLose") && frames++ < 600)
        {
            Host.Frame(Dt);
            // By frame 150 only the first contact, near frame 111 (1.85 s), has landed; the second
            // comes near frame 171.
            if (frames == 150) Assert.Equal("Lives: 2", label.text);
        }

        // The first obstacle reaches her 1.85 s in, one more each second; the fader takes a second more.
        Assert.Equal("Lives: 0", label.text);
        // The third contact comes near frame 231 (3.85 s); with the fader's second added, that is
        // about frame 291, inside 280 to 310.
        Assert.InRange(frames, 280, 310);
        Assert.False(IsLoaded("ElectrocutionWin"));
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    // Atari Impalement on its shipped settings: spikes stand one and two units right of the girl, a checkpoint
    // between them (level 2, its respawn point there), the end at three; a spike costs a life and respawns her.
    ImpalementMain MakeImpalement(out GameObject girl)
    {
        NewSave();
        MakeSceneEssentials("ImpalementWin", "ImpalementLose");
        MakeInput("Move", "MinigameJump");
        var root = Inactive("Impalement");
        var game = root.AddComponent<ImpalementMain>();
        girl = Girl(root.transform);
        girl.tag = "Player";
        // Each level gets its respawn point, at x 0 for level 1 and x 1.5 for level 2, and a spike
        // standing at x equal to the level number.
        for (int level = 1; level <= 2; level++)
        {
            var respawn = Add<RespawnTarget>("Respawn", root.transform);
            respawn.transform.position = new Vector3(level == 1 ? 0f : 1.5f, 0.05f);
            Fields(respawn, ("rb2d", girl.GetComponent<Rigidbody2D>()));
            Fields(game, ("respawn" + level, respawn));
            // The spike trigger is 0.1 by 0.05, spanning y 0 to 0.05, low enough for a jump to
            // clear.
            var spike = Box("Spike", root.transform, new Vector3(level, 0.025f), new Vector2(0.1f, 0.05f), true).AddComponent<OnTriggerEnter2DEvent>();
            Fields(spike, ("detectByTag", true), ("tagToDetect", "Player"));
            ((UnityEvent)Get(spike, "OnTriggerEnter")).AddListener(() => { game.RemoveLife(); game.Respawn(); });
        }
        // Coming within 0.1 of x 1.5 sets level 2, after which each respawn lands at 1.5, as the
        // lose test checks.
        Proximity("Checkpoint", root.transform, new Vector3(1.5f, 0.05f), girl.transform, () => game.SetLevel(2)).MaxDistance = 0.1f;
        Proximity("End", root.transform, new Vector3(3f, 0.05f), girl.transform, game.OnEndReached).MaxDistance = 0.1f;
        Fields(game, ("GreyGirlObject", girl), ("LivesLabel", Add<TextMeshProUGUI>("Lives", root.transform)), ("StrLives", "Lives"), ("CinematicWin", "ImpalementWin"),
            ("CinematicLose", "ImpalementLose"), ("GreyGirlIdleAnim", "Idle"), ("GreyGirlMoveAnim", "Walk"), ("GreyGirlJumpAnim", "Jump"));
        root.SetActive(true);
        Host.Frame(Dt);
        game.SetIsReady(true);
        // Move is held right and never released, so she keeps walking, including straight after
        // every respawn.
        Press("Move", Vector2.right);
        return game;
    }

    // Walks on, jumping as the girl comes within 0.2 of a spike (the jump clears a spike from 0.13 to 0.28 off).
    void WalkAndJump(GameObject girl, int frames, float lastSpike)
    {
        for (int i = 0; i < frames; i++)
        {
            float x = girl.transform.position.x;
            // Ceil(x) - x is her distance to the next whole x, where the spikes stand; at x 0.82
            // it is 0.18, under 0.2, so she jumps. The x > 0.5 test skips the start, where Ceil(0)
            // - 0 is 0. Stopping at lastSpike lets the lose test walk her into the spike at 2.
            if (x > 0.5f && x < lastSpike && Mathf.Ceil(x) - x < 0.2f && girl.transform.position.y < 0.06f)
            {
                Press("MinigameJump");
                Release("MinigameJump");
            }
            Host.Frame(Dt);
        }
    }

    [Fact]
    public void ImpalementIsWonByJumpingTheSpikesToTheEnd()
    {
        var game = MakeImpalement(out var girl);
        WalkAndJump(girl, 200, 2f);
        // After 200 frames she has passed the checkpoint at 1.5.
        Assert.Equal(2, game.level);
        Host.Frames(70, Dt);

        Assert.Equal("Lives: 3", ((TMP_Text)Get(game, "LivesLabel")).text);
        Assert.True(IsLoaded("ImpalementWin"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    [Fact]
    public void ImpalementIsLostAtTheThirdSpikeEachSendingTheGirlBackToHerLevelsRespawn()
    {
        var game = MakeImpalement(out var girl);
        var label = (TMP_Text)Get(game, "LivesLabel");
        // Only the spike at 1 is jumped; within 90 frames she is past it.
        WalkAndJump(girl, 90, 1f);
        Assert.True(girl.transform.position.x > 1f);
        for (int hits = 1; hits <= 3; hits++)
        {
            // Up to 120 frames are allowed per hit, while the held Move walks her from the respawn
            // at 1.5 into the spike at 2.
            for (int i = 0; i < 120 && label.text != $"Lives: {3 - hits}"; i++)
                Host.Frame(Dt);
            Assert.Equal($"Lives: {3 - hits}", label.text);
            // After every hit she is back at 1.5 to one decimal, level 2's respawn point, not
            // level 1's at 0.
            Assert.Equal(1.5f, girl.transform.position.x, 1);
        }
        Host.Frames(70, Dt);

        Assert.True(IsLoaded("ImpalementLose"));
        Assert.False(IsLoaded("ImpalementWin"));
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    // Lorvetia Boiling Water: the grey girl (a 0.2 square) hangs still until her first flap; each flap lifts her a
    // unit a second more, up to two; she sinks back to a unit a second. The water's top is a unit under her and rises;
    // touching it costs a life and flings her up at three units a second. The way out is three units up.
    BoilingMain MakeBoiling(out GameObject girl, out Transform water)
    {
        NewSave();
        MakeSceneEssentials("BoilingWin", "BoilingLose");
        MakeInput("MinigameJump");
        var root = Inactive("Boiling");
        var game = root.AddComponent<BoilingMain>();
        // Her body has gravity off, which is why she stays at y 0 through the first 60 frames, as
        // the win test checks.
        girl = Box("GreyGirl", root.transform, Vector3.zero, new Vector2(0.2f, 0.2f), tag: "Player");
        girl.AddComponent<Rigidbody2D>().gravityScale = 0f;
        Add<VFXPlayer>("Sprite", girl.transform);
        // The water is 1 tall and centred at -1.5, so its top starts at y -1.
        water = Box("Water", root.transform, new Vector3(0f, -1.5f), new Vector2(10f, 1f), true).transform;
        water.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
        var burn = water.gameObject.AddComponent<OnTriggerEnter2DEvent>();
        Fields(burn, ("detectByTag", true), ("tagToDetect", "Player"));
        ((UnityEvent)Get(burn, "OnTriggerEnter")).AddListener(game.RemoveLife);
        ((UnityEvent)Get(game, "OnPlayerHit")).AddListener(game.FlingPlayerUp);
        Proximity("Exit", root.transform, new Vector3(0f, 3f), girl.transform, game.ReachedTheEnd);
        // MovingFloor drives the water's body and is handed to the game as BoilingWaterMovement.
        Fields(water.gameObject.AddComponent<MovingFloor>(), ("body", water.GetComponent<Rigidbody2D>()));
        Fields(game, ("GreyGirlObject", girl), ("BoilingWaterMovement", water.GetComponent<MovingFloor>()), ("JumpVelocity", 1f), ("TrapVelocityMax", 3f),
            ("LivesLabel", Add<TextMeshProUGUI>("Lives", root.transform)), ("StrLives", "Lives"), ("CinematicWin", "BoilingWin"), ("CinematicLose", "BoilingLose"));
        root.SetActive(true);
        Host.Frame(Dt);
        game.SetIsReady(true);
        return game;
    }

    [Fact]
    public void BoilingWaterIsWonByFlappingUpToTheWayOutAheadOfTheWater()
    {
        var game = MakeBoiling(out var girl, out var water);
        Host.Frames(60, Dt);
        Assert.Equal(0f, girl.transform.position.y);
        int flaps = 0;
        // She flaps every 30 frames, half a second apart; the loop stops once the win scene loads,
        // or after 900 frames.
        for (int i = 0; i < 900 && !IsLoaded("BoilingWin"); i++, Host.Frame(Dt))
            if (i % 30 == 0)
            {
                flaps++;
                Tap("MinigameJump");
            }

        Assert.True(IsLoaded("BoilingWin"));
        Assert.InRange(flaps, 5, 12);
        // The water must have risen above its starting y of -1.5 during the climb.
        Assert.True(water.position.y > -1.5f);
        Assert.Equal("Lives: 3", ((TMP_Text)Get(game, "LivesLabel")).text);
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    [Fact]
    public void BoilingWaterIsLostAtTheThirdTouchOfTheWaterEachFlingingTheGirlUp()
    {
        var game = MakeBoiling(out var girl, out var water);
        var label = (TMP_Text)Get(game, "LivesLabel");
        // A single tap starts her moving; with no more flaps she sinks back into the rising water
        // each time.
        Tap("MinigameJump");
        for (int hits = 1; hits <= 3; hits++)
        {
            // Up to 1200 frames are allowed per hit, since each time she must sink all the way to
            // the water.
            for (int i = 0; i < 1200 && label.text != $"Lives: {3 - hits}"; i++)
                Host.Frame(Dt);
            Assert.Equal($"Lives: {3 - hits}", label.text);
            float low = girl.transform.position.y;
            Host.Frames(60, Dt);
            // A second after each of the first two hits she must be over 0.3 higher than at the
            // hit, because the fling at three units a second outruns the sinking. The third hit
            // ends the game, so it is not checked.
            Assert.True(hits == 3 || girl.transform.position.y > low + 0.3f);
        }
        Host.Frames(10, Dt);

        Assert.True(IsLoaded("BoilingLose"));
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }

    // The creaky door: Oswald paces a 200-wide bar at 100 a second; a 20-wide goal lies somewhere on it, halved at
    // each good press; three good presses open the door within 10 seconds. The hallway launched it; the door has
    // its own scene, loaded beside the essentials' one.
    CreakyDoorMinigame MakeCreakyDoor(out RectTransform oswald, out RectTransform goal)
    {
        NewSave();
        MakeInput("Interact");
        MakeSceneEssentials("CreakyDoor", "Hallway");
        // The CreakyDoor scene is loaded beside the essentials' scene and made the active one, so
        // the objects built next are created in it. That lets it be unloaded on the way back to
        // the hallway.
        SceneManager.LoadScene("CreakyDoor", LoadSceneMode.Additive);
        Host.Frame(Dt);
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("CreakyDoor"));
        BaseMinigame.previousRoom = "Hallway";
        var root = Inactive("CreakyDoor");
        var game = root.AddComponent<CreakyDoorMinigame>();
        oswald = Add<RectTransform>("Oswald", root.transform);
        goal = Add<RectTransform>("Goal", root.transform);
        // A shrink range of 0.5 to 0.5 fixes the shrink factor, so the goal's widths run 20, 10,
        // 5. Both rect infos are bounded to -100 to 100, the 200-wide bar.
        Fields(game, ("timerUI", Add<Image>("Timer", root.transform)), ("minigameDuration", 10f), ("initialOswaldSpeed", 100f), ("initialGoalWidth", 20f),
            ("goalWidthShrinkRange", new FloatRange(0.5f, 0.5f)), ("minigameEnd_win", Inactive("Won")), ("minigameEnd_lose", Inactive("Lost")),
            ("oswaldInfo", new CreakyDoorMinigame.RectInfo { transform = oswald, boundaryX = new FloatRange(-100f, 100f) }),
            ("goalInfo", new CreakyDoorMinigame.RectInfo { transform = goal, boundaryX = new FloatRange(-100f, 100f) }));
        root.SetActive(true);
        Host.Frames(5, Dt);
        return game;
    }

    [Fact]
    public void CreakyDoorIsOpenedByThreePressesWithOswaldOnTheShrinkingGoal()
    {
        var game = MakeCreakyDoor(out var oswald, out var goal);
        var won = (GameObject)Get(game, "minigameEnd_win");
        var widths = new List<float>();
        for (int i = 0; i < 600 && !won.activeSelf; i++)
        {
            Host.Frame(Dt);
            // The press comes only when Oswald is within a quarter of the goal's width of its
            // centre, well inside the goal's half-width. At 100 a second he moves under 2 a frame,
            // so he cannot leave the goal between the check and the press.
            if (Mathf.Abs(oswald.anchoredPosition.x - goal.anchoredPosition.x) < goal.sizeDelta.x / 4f)
            {
                widths.Add(goal.sizeDelta.x);
                Tap("Interact");
            }
        }
        // The width is recorded at each press; each good press halves it.
        Assert.Equal(new[] { 20f, 10f, 5f }, widths);
        Assert.True(BaseMinigame.ActiveMinigameSuccess);
        // Oswald's speed starts at 100 and is expected to be 121 after the three good presses.
        Assert.Equal(121f, (float)Get(game, "currentOswaldSpeed"), 3);

        // Ending the game and waiting 70 frames returns to previousRoom and unloads the door's
        // scene. The identifier goes into EventsCompleted here, while the platform games use
        // TasksCompleted.
        game.EVENT_END_MINIGAME();
        Host.Frames(70, Dt);
        Assert.True(IsLoaded("Hallway"));
        Assert.False(IsLoaded("CreakyDoor"));
        Assert.Contains(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.EventsCompleted);
    }

    [Fact]
    public void CreakyDoorIsLostByAPressOffTheGoal()
    {
        var game = MakeCreakyDoor(out var oswald, out var goal);
        // Frames run until Oswald is at least twice the goal's width from its centre, which is
        // surely off the goal.
        while (Mathf.Abs(oswald.anchoredPosition.x - goal.anchoredPosition.x) < 2f * goal.sizeDelta.x)
            Host.Frame(Dt);
        Tap("Interact");
        Assert.True(((GameObject)Get(game, "minigameEnd_lose")).activeSelf);
        Assert.False(((GameObject)Get(game, "minigameEnd_win")).activeSelf);
        Assert.False(BaseMinigame.ActiveMinigameSuccess);
    }

    [Fact]
    public void CreakyDoorStartsOverWhenItsTimeRunsOut()
    {
        var game = MakeCreakyDoor(out var oswald, out _);
        var timer = (Image)Get(game, "timerUI");
        // 480 frames are 8 of the 10 seconds at a sixtieth each, so the fill should be near 0.2
        // and the timer red.
        Host.Frames(8 * 60, Dt);
        Assert.InRange(timer.fillAmount, 0.19f, 0.21f);
        Assert.Equal(Color.red, timer.color);
        Assert.InRange(oswald.anchoredPosition.x, -100f, 100f);
        Host.Frames(3 * 60, Dt);
        // After 11 s the component compares equal to null through Unity's == on a destroyed
        // object. The scene is still loaded and the lose object never shown, so running out of
        // time starts the game over rather than losing it.
        Assert.True(game == null);
        Assert.True(IsLoaded("CreakyDoor"));
        Assert.False(((GameObject)Get(game, "minigameEnd_lose")).activeSelf);
    }

    // The shmup: the ship at the left of a 10 x 6 field moves 5 units a second; enemies come in at the field's right
    // edge; an enemy's bullet hits the ship within half a unit. A round lasts a minute, or until the third hit.
    ShmupMinigame MakeShmup(out Transform ship, out UnityEvent won, out UnityEvent lost)
    {
        MakeInput("Move", "MinigameJump");
        var root = Inactive("Shmup");
        var game = root.AddComponent<ShmupMinigame>();
        ship = Inactive("Ship", root.transform).transform;
        // The ship starts at x -4, a unit in from the left edge of the field, which spans -5 to 5
        // in x and -3 to 3 in y.
        ship.position = new Vector3(-4f, 0f);
        var bullet = Host.Prefab("EnemyBullet", typeof(ShmupEnemyBulletTag), typeof(TargetProximityTrigger));
        var hit = bullet.GetComponent<TargetProximityTrigger>();
        hit.MaxDistance = 0.5f;
        hit.onTriggerEnter.AddListener(bullet.GetComponent<ShmupEnemyBulletTag>().PlayerHit);
        var enemyCenter = Inactive("EnemyArea", root.transform);
        // The enemy area is centred at x 4, and its 2 by 4 bounds set where enemies appear.
        enemyCenter.transform.position = new Vector3(4f, 0f);
        Fields(game, ("PlayerTransform", ship), ("PlayerMesh", Inactive("Mesh", ship)), ("Bullet", Host.Prefab("Bullet")), ("EnemyBullet", bullet),
            ("Enemy", Host.Prefab("Enemy", typeof(ShmupEnemyTag))), ("playableArea", new Bounds(Vector3.zero, new Vector3(10f, 6f))),
            ("gamecenter", Inactive("Center", root.transform)), ("enemyArea", new Bounds(Vector3.zero, new Vector3(2f, 4f))), ("enemyCenter", enemyCenter),
            ("scale", 5f), ("OnSuccessEvent", won = new UnityEvent()), ("OnFailedEvent", lost = new UnityEvent()));
        root.SetActive(true);
        Host.Frame(Dt);
        return game;
    }

    /// <summary>
    /// Clones are counted by name over every Transform found in the loaded scenes.
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    // The enemy fires; its bullets fly onto the ship.
    static void Fire(ShmupEnemyTag enemy, Transform ship)
    {
        enemy.Shoot();
        Host.Frame(Dt);
        // Every enemy bullet, including any left from earlier shots, is moved onto the ship, so
        // its 0.5 trigger fires on the next frame.
        foreach (var bullet in Object.FindObjectsOfType<ShmupEnemyBulletTag>())
            bullet.transform.position = ship.position;
        Host.Frame(Dt);
    }

    [Fact]
    public void ShmupIsWonBySurvivingTheMinuteOnceTheLastEnemyIsGone()
    {
        var game = MakeShmup(out var ship, out var won, out var lost);
        int wins = 0, losses = 0;
        won.AddListener(() => wins++);
        lost.AddListener(() => losses++);
        Press("Move", new Vector2(1f, 1f));
        Host.Frames(120, Dt);
        Release("Move");
        // Two seconds at 5 a second would carry the ship past the field, yet it stops at (5, 3),
        // the field's top-right corner, so movement is clamped to the playable area.
        Assert.Equal(new Vector3(5f, 3f), ship.position);
        Tap("MinigameJump");
        Tap("MinigameJump");
        Host.Frames(30, Dt);
        Tap("MinigameJump");
        // Three taps are made: the first two back to back and the third half a second later. Two
        // bullets are expected from them.
        Assert.Equal(2, Count("Bullet(Clone)"));
        game.SpawnEnemy();
        var enemy = Object.FindObjectOfType<ShmupEnemyTag>();
        // The enemy enters at x 5, which is the area centre 4 plus half its width of 2. Its y
        // falls within half its height of 4.
        Assert.Equal(5f, enemy.transform.position.x);
        Assert.InRange(enemy.transform.position.y, -2f, 2f);

        Host.Frames(60 * 60, Dt);
        game.SpawnEnemy();
        // After the full minute, a second SpawnEnemy adds nothing, and no win is raised while the
        // first enemy lives.
        Assert.Equal(1, Count("Enemy(Clone)"));
        Assert.Equal(0, wins);
        Object.Destroy(enemy.gameObject);
        Host.Frames(2, Dt);
        // Destroying the last enemy raises success once, within two frames, and no failure.
        Assert.Equal((1, 0), (wins, losses));
    }

    [Fact]
    public void ShmupIsLostAtTheThirdHitEachFollowedByTwoSecondsUnhurt()
    {
        var game = MakeShmup(out var ship, out var won, out var lost);
        int wins = 0, losses = 0;
        won.AddListener(() => wins++);
        lost.AddListener(() => losses++);
        game.SpawnEnemy();
        var enemy = Object.FindObjectOfType<ShmupEnemyTag>();
        var mesh = (GameObject)Get(game, "PlayerMesh");
        for (int hits = 1; hits <= 3; hits++)
        {
            Fire(enemy, ship);
            // Each round fires two volleys. The second lands while the ship is still recovering,
            // so lives fall by only one per round.
            Fire(enemy, ship);
            int hidden = 0;
            for (int i = 0; i < 130; i++, Host.Frame(Dt))
                hidden += mesh.activeSelf ? 0 : 1;
            Assert.Equal(3 - hits, (int)Get(game, "lives"));
            // Over the 130 frames after a hit, the mesh is hidden for 50 to 70 of them and is
            // showing again at the end.
            Assert.InRange(hidden, 50, 70);
            Assert.True(mesh.activeSelf);
        }
        Assert.Equal(0, losses);
        Object.Destroy(enemy.gameObject);
        Host.Frames(2, Dt);
        // Three hits leave no lives, yet failure is raised only after the enemy is destroyed, and
        // only once.
        Assert.Equal((0, 1), (wins, losses));
    }
}
