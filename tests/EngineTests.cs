using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The engine stand-in drives the game's own behaviours as Unity does.
public class EngineTests : GameTest
{
    [Fact]
    public void FrameLoopRunsTheGamesUpdateAndCoroutines()
    {
        var go = new GameObject("Rotator");
        var target = new GameObject("Target").transform;
        var rotate = Set(go.AddComponent<FakeRotateByScale>(), "target", target);
        Set(rotate, "duration", 1f);
        rotate.StartRotate();
        Host.Frames(10, 0.05f);
        Assert.Equal(Mathf.Cos(180f * Mathf.Deg2Rad), target.localScale.x, 3);

        int fired = 0;
        var chance = go.AddComponent<AutoEventChancePerSecond>();
        Set(chance, "OnChanceSuccess", new UnityEvent());
        ((UnityEvent)Get(chance, "OnChanceSuccess")).AddListener(() => fired++);
        go.SetActive(false);
        Set(chance, "Chance", 1f);
        go.SetActive(true);
        Assert.Equal(1, fired);
    }
}
