/*
 * Checks LazyMagic's Timer and DecayableFloat against the frame time that Host.Frame feeds in.
 * Most timers are driven through TimerOwner, whose Update calls Run once per frame, so elapsed
 * time builds up only as frames pass. One test calls Run directly instead. The tests cover expiry
 * and Reset, the ResetAndSimulateRun and Expire sequence, speed and unscaled time, and a
 * per-second decay.
 */
using LazyMagic.LazyClasses;
using UnityEngine;
using Xunit;

// LazyMagic's Timer, ticked by its owner's Update as the game's minigames and AI do.
public class LazyMagicTests : GameTest
{
    /// <summary>
    /// Update stores Run's return value in running, so after each frame the test can read what the
    /// timer reported for its latest tick.
    /// </summary>
    class TimerOwner : MonoBehaviour
    {
        public Timer timer;
        public bool running;
        void Update() => running = timer.Run();
    }

    static TimerOwner Owner(Timer timer)
    {
        var owner = new GameObject("Owner").AddComponent<TimerOwner>();
        owner.timer = timer;
        return owner;
    }

    [Fact]
    public void RunCountsFrameTimeUntilExpiredAndResetRestarts()
    {
        // Speed 1 and scaled time: three 0.25-second frames give 0.75 elapsed and 0.25 remaining,
        // and a fourth frame reaches the full 1 second and ends the run.
        var owner = Owner(new Timer(1f, 1f, false));
        Host.Frames(3, 0.25f);
        Assert.True(owner.running);
        Assert.True(owner.timer.isRunning);
        Assert.Equal(0.75f, owner.timer.elapsedSeconds, 4);
        Assert.Equal(0.25f, owner.timer.timeRemaining, 4);

        Host.Frame(0.25f);
        Assert.False(owner.running);
        Assert.True(owner.timer.isExpired);
        Assert.False(owner.timer.isRunning);
        Assert.Equal(1f, owner.timer.normalizedElapsed, 4);

        // Reset leaves the timer stopped, but the owner's next Run starts it again from zero, so
        // one 0.25 frame gives 0.25 elapsed.
        owner.timer.Reset();
        Assert.False(owner.timer.isRunning);
        Host.Frame(0.25f);
        Assert.True(owner.running);
        Assert.Equal(0.25f, owner.timer.elapsedSeconds, 4);
    }

    [Fact]
    public void ResetAndSimulateRunRunsAtOnceAndExpireEndsOnTheNextRun()
    {
        var timer = new Timer(2f);
        Assert.False(timer.isRunning);
        timer.ResetAndSimulateRun();
        Assert.True(timer.isRunning);
        // Expire does not stop the timer by itself: isRunning stays true until the next Run
        // returns false.
        timer.Expire();
        Assert.True(timer.isRunning);
        Assert.False(timer.Run());
        Assert.False(timer.isRunning);
    }

    [Fact]
    public void SpeedAndTimeScaleSetHowFastItRuns()
    {
        // A speed of 2 doubles the frame time, so 0.25 becomes 0.5. With timeScale at 0 the scaled
        // timer holds at 0.5, while the unscaled one at speed 1 still gains 0.25 per frame.
        var scaled = Owner(new Timer(10f, 2f, false)).timer;
        var unscaled = Owner(new Timer(10f, 1f, true)).timer;
        Host.Frame(0.25f);
        Assert.Equal(0.5f, scaled.elapsedSeconds, 4);

        Time.timeScale = 0f;
        Host.Frame(0.25f);
        Assert.Equal(0.5f, scaled.elapsedSeconds, 4);
        Assert.Equal(0.5f, unscaled.elapsedSeconds, 4);

        Time.timeScale = 1f;
        // SetSpeed(0) freezes the scaled timer even though timeScale is back at 1.
        scaled.SetSpeed(0f);
        Host.Frame(0.25f);
        Assert.Equal(0.5f, scaled.elapsedSeconds, 4);
    }

    [Fact]
    public void DecayableFloatDecaysAtItsRatePerSecond()
    {
        // DecayTo moves toward 0 at 2 per second over the last 0.25-second frame: 3 minus 2 × 0.25
        // gives 2.5.
        DecayableFloat speed = new DecayableFloat(3f, 2f);
        Host.Frame(0.25f);
        speed.DecayTo(0f);
        Assert.Equal(2.5f, (float)speed, 4);
    }
}
