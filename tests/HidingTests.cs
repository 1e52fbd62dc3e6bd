using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Xunit;

// The hiding minigames: played while Oswald hides from Bonnie, each is won or lost by its own rule and hands its
// result on; and the vents that take Oswald from one room into the next.
public class HidingTests : WorldTest
{
    const float Dt = 1f / 60;

    protected override string[] MoreKeys => new[] { "MinigameLWest" };

    // Oswald walks to the kitchen's closet and hides in it.
    void HideInCloset()
    {
        InputHost.Press(move, new Vector2(1f, 0f));
        Host.Frames(25, 0.02f);
        InputHost.Release(move);
        Host.Frames(2, 0.02f);
        Tap(interact);
        Host.Frames(5, 0.02f);
    }

    // The closet's heart game: hearts come from the left 175 units out at 87.5 a second, one every 3 seconds; the
    // game starts at 10 points, is won at 18 and lost at 0. The closet hands its result to its success/failure events.
    // Oswald hides in the closet and Bonnie, finding him there, starts it.
    HidingMinigame HeartGameInCloset(List<string> heard)
    {
        var prefab = Host.Prefab("HidingMinigame");
        var game = prefab.AddComponent<HidingMinigame>();
        Transform Part(string name, float x)
        {
            var part = Child(prefab, name).transform;
            part.localPosition = new Vector3(x, 0f);
            return part;
        }
        AutoSpawner Spawner(string name)
        {
            var spawner = Part(name, 0f).gameObject.AddComponent<AutoSpawner>();
            spawner.prefab = Host.Prefab(name + "Heart");
            spawner.enabled = false;
            return spawner;
        }
        Set(game, "target", Part("Target", 0f));
        Set(game, "container", Part("Container", 0f));
        Set(game, "borderLeft", Part("BorderLeft", -175f));
        Set(game, "borderRight", Part("BorderRight", 175f));
        Set(game, "heartLeft", Host.Prefab("HeartLeft"));
        Set(game, "heartRight", Host.Prefab("HeartRight"));
        Set(game, "passiveHeart", Spawner("Passive"));
        Set(game, "activeHeart", Spawner("Active"));
        game.HeartPopper = prefab.AddComponent<MixedAudioPlayer>();
        Set(game, "successScore", 18f);
        Set(game, "failScore", 0f);
        ScriptableObject.CreateInstance<HeartSpawnChanceScript>();
        ScriptableObject.CreateInstance<PrefabCollectionScript>();

        StartNight();
        var closet = Object.FindObjectOfType<InteractableHidingSpot>();
        Set(closet, "m_hidingSpotPrefab", prefab);
        var utility = closet.gameObject.AddComponent<HidingMinigameUtility>();
        Set(utility, "OnSuccessEvent", Event(() => heard.Add("safe")));
        Set(utility, "OnFailureEvent", Event(() => heard.Add("found")));
        closet.OnMinigameStarted.AddListener(utility.HookListener);
        HideInCloset();
        HidingMinigame.BeginMinigame();
        return BaseMinigame.ActiveMinigame.GetComponent<HidingMinigame>();
    }

    [Fact]
    public void HeartGameStartedInTheClosetIsWonByPoppingTheHeartsOnTheTarget()
    {
        var heard = new List<string>();
        var game = HeartGameInCloset(heard);
        Assert.True(oswald.IsHidden);
        Assert.NotEqual("HidingMinigame", game.name);
        var hearts = game.transform.Find("BorderLeft");
        int pops = 0;
        for (int i = 0; i < 900 && heard.Count == 0; i++)
        {
            Host.Frame(Dt);
            if (hearts.childCount > 0 && Mathf.Abs(hearts.GetChild(0).position.x) < 7f)
            {
                pops++;
                Tap(keys["MinigameLWest"]);
            }
        }
        Host.Frames(2, Dt);

        Assert.Equal(new[] { "safe" }, heard);
        Assert.Equal(2, pops);
        Assert.True(game == null);
        Assert.True(oswald.IsHidden);
        Assert.Contains("OSH_Night1_Event_HidingMinigame", GameSave.Current.TasksCompleted);
        AssertNoErrors();
    }

    [Fact]
    public void HeartGameIsLostFiveSecondsAfterMissedHeartsBringTheScoreToZero()
    {
        var heard = new List<string>();
        HeartGameInCloset(heard);
        float start = Time.time;
        while (heard.Count == 0 && Time.time < start + 30f)
            Host.Frame(Dt);

        // Two hearts go past at 6.6 and 9.6 seconds (10 - 6 - 6 points): the game ends 5 seconds after.
        Assert.Equal(new[] { "found" }, heard);
        Assert.InRange(Time.time - start, 14.5f, 14.7f);
        Assert.DoesNotContain("OSH_Night1_Event_HidingMinigame", GameSave.Current.TasksCompleted);
        Assert.Contains("OSH_Night1_Event_HidingMinigame", GameSave.Current.EventsCompleted);
        AssertNoErrors();
    }
}
