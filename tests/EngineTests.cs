using System.Collections.Generic;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The engine stand-in drives the game's own behaviours as Unity does: Awake when added, Start before the first
// Update, Update each frame, and Start's coroutine resumed frame after frame.
public class EngineTests : GameTest
{
    [Fact]
    public void FrameLoopRunsAwakeStartUpdateAndACoroutine()
    {
        var go = new GameObject("Splash");
        go.SetActive(false);
        var splash = go.AddComponent<SplashScreen>();
        splash.Animations = new List<string> { "Logo", "Ballpit" };
        splash.initialDelay = 0.5f;
        int ended = 0;
        splash.OnEnd = new UnityEvent();
        splash.OnEnd.AddListener(() => ended++);
        go.SetActive(true);

        Assert.Equal("Logo", splash.CurrentAnimation);
        var delay = (Timer)Get(splash, "DelayInput");
        Assert.True(delay.isRunning);

        Host.Frames(20, 0.05f);
        Assert.False(delay.isRunning);
        Assert.Equal(0, ended);

        splash.Ending();
        Host.Frame(0.05f);
        Assert.Equal(1, ended);
        Host.Frames(5, 0.05f);
        Assert.Equal(1, ended);
    }
}
