using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The Atari and Lorvetia platform minigames, the creaky door, the shmup and the generator: each is played through
// GameInput to its win or its loss, which it hands on.
public class AtariMinigameTests : MinigameTest
{
    // A box of the given size at a place under the parent, solid or a trigger, on a layer and with a tag.
    static GameObject Box(string name, Transform parent, Vector3 at, Vector2 size, bool trigger = false, string layer = "Default", string tag = "Untagged")
    {
        var go = parent ? Inactive(name, parent) : Host.Prefab(name);
        go.transform.position = at;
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
        Box("Floor", parent, new Vector3(0f, -0.5f), new Vector2(20f, 1f), layer: "Floor");
        var girl = Box("GreyGirl", parent, new Vector3(0f, 0.05f), new Vector2(0.1f, 0.1f));
        girl.AddComponent<Rigidbody2D>();
        girl.AddComponent<CustomAnimator>();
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
        var hit = girl.AddComponent<OnTriggerEnter2DEvent>();
        Fields(hit, ("detectByTag", true), ("tagToDetect", "Obstacle"));
        ((UnityEvent)Get(hit, "OnTriggerEnter")).AddListener(game.RemoveLife);

        obstacles = spawner.transform;
        var prefab = Box("Obstacle", null, Vector3.zero, new Vector2(0.1f, 0.1f), true, tag: "Obstacle");
        var end = prefab.AddComponent<TargetProximityTrigger>();
        end.MaxDistance = 0.5f;
        end.onTriggerEnter.AddListener(prefab.AddComponent<Obstacle>().ReachedEnd);
        Fields(spawner, ("electrocutionMain", game), ("SmallObstacle", prefab), ("MediumObstacle", prefab), ("LargeObstacle", prefab),
            ("SpawnPosition", Inactive("Spawn", root.transform).transform), ("EndPosition", Inactive("End", root.transform).transform), ("ObstacleParent", obstacles));
        root.transform.Find("Spawn").position = new Vector3(2f, 0f);
        root.transform.Find("End").position = new Vector3(-2f, 0f);
        Fields(game, ("GreyGirlObject", girl), ("Spawner", spawner), ("LivesLabel", Add<TextMeshProUGUI>("Lives", root.transform)), ("StrLives", "Lives"),
            ("CinematicWin", "ElectrocutionWin"), ("CinematicLose", "ElectrocutionLose"), ("GreyGirlIdleAnim", "Idle"), ("GreyGirlMoveAnim", "Walk"), ("GreyGirlJumpAnim", "Jump"));
        root.SetActive(true);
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
                float next = obstacles.Cast<Transform>().Select(o => o.position.x).Where(x => x > 0f).DefaultIfEmpty(9f).Min();
                if (next < 0.22f && girl.transform.position.y < 0.06f)
                {
                    jumps++;
                    Press("MinigameJump");
                    Release("MinigameJump");
                }
                Host.Frame(Dt);
            }
            Assert.InRange(obstacles.childCount, 3, 5);
            game.NextLevel();
            Host.Frame(Dt);
            Assert.True(level == 3 || obstacles.childCount == 0);
        }
        Host.Frames(70, Dt);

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
        while (!IsLoaded("ElectrocutionLose") && frames++ < 600)
        {
            Host.Frame(Dt);
            if (frames == 150) Assert.Equal("Lives: 2", label.text);
        }

        Assert.Equal("Lives: 0", label.text);
        Assert.InRange(frames, 3 * 60 + 100, 3 * 60 + 130);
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
        for (int level = 1; level <= 2; level++)
        {
            var respawn = Add<RespawnTarget>("Respawn", root.transform);
            respawn.transform.position = new Vector3(level == 1 ? 0f : 1.5f, 0.05f);
            Fields(respawn, ("rb2d", girl.GetComponent<Rigidbody2D>()));
            Fields(game, ("respawn" + level, respawn));
            var spike = Box("Spike", root.transform, new Vector3(level, 0.025f), new Vector2(0.1f, 0.05f), true).AddComponent<OnTriggerEnter2DEvent>();
            Fields(spike, ("detectByTag", true), ("tagToDetect", "Player"));
            ((UnityEvent)Get(spike, "OnTriggerEnter")).AddListener(() => { game.RemoveLife(); game.Respawn(); });
        }
        Proximity("Checkpoint", root.transform, new Vector3(1.5f, 0.05f), girl.transform, () => game.SetLevel(2)).MaxDistance = 0.1f;
        Proximity("End", root.transform, new Vector3(3f, 0.05f), girl.transform, game.OnEndReached).MaxDistance = 0.1f;
        Fields(game, ("GreyGirlObject", girl), ("LivesLabel", Add<TextMeshProUGUI>("Lives", root.transform)), ("StrLives", "Lives"), ("CinematicWin", "ImpalementWin"),
            ("CinematicLose", "ImpalementLose"), ("GreyGirlIdleAnim", "Idle"), ("GreyGirlMoveAnim", "Walk"), ("GreyGirlJumpAnim", "Jump"));
        root.SetActive(true);
        Host.Frame(Dt);
        game.SetIsReady(true);
        Press("Move", Vector2.right);
        return game;
    }

    // Walks on, jumping as the girl comes within 0.2 of a spike (the jump clears a spike from 0.13 to 0.28 off).
    void WalkAndJump(GameObject girl, int frames, float lastSpike)
    {
        for (int i = 0; i < frames; i++)
        {
            float x = girl.transform.position.x;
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
        WalkAndJump(girl, 90, 1f);
        Assert.True(girl.transform.position.x > 1f);
        for (int hits = 1; hits <= 3; hits++)
        {
            for (int i = 0; i < 120 && label.text != $"Lives: {3 - hits}"; i++)
                Host.Frame(Dt);
            Assert.Equal($"Lives: {3 - hits}", label.text);
            Assert.Equal(1.5f, girl.transform.position.x, 1);
        }
        Host.Frames(70, Dt);

        Assert.True(IsLoaded("ImpalementLose"));
        Assert.False(IsLoaded("ImpalementWin"));
        Assert.DoesNotContain(BaseMinigame.EVENT_IDENTIFIER, GameSave.Current.TasksCompleted);
    }
}
