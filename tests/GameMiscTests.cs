using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's speedrun clock.
public class GameMiscTests : GameTest
{
    [Fact]
    public void SpeedrunTimerSplitsRunTimeAtCheckpointsAndStopsWhilePaused()
    {
        var timer = new SpeedrunTimer();
        timer.Start();
        Host.Frames(20, 0.1f);
        timer.SaveCheckpoint();
        Host.Frames(10, 0.1f);

        Assert.True(timer.IsRunning);
        Assert.Equal(3.0, timer.TotalElapsedTime.TotalSeconds, 2);
        Assert.Equal(2.0, timer.CheckpointElapsedTimes[0].TotalSeconds, 2);
        Assert.Equal(1.0, timer.CurrentElapsedTime.TotalSeconds, 2);

        timer.Pause();
        Host.Frames(10, 0.1f);
        Assert.False(timer.IsRunning);
        Assert.Equal(3.0, timer.TotalElapsedTime.TotalSeconds, 2);

        timer.Start();
        Host.Frames(5, 0.1f);
        Assert.Equal(3.5, timer.TotalElapsedTime.TotalSeconds, 2);
    }

    [Fact]
    public void SpeedrunTimerReadsItsSavedBytes()
    {
        var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write(TimeSpan.FromSeconds(90).Ticks);
            writer.Write(2);
            writer.Write(TimeSpan.FromSeconds(30).Ticks);
            writer.Write(TimeSpan.FromSeconds(45).Ticks);
        }

        var timer = SpeedrunTimer.Deserialize(stream.ToArray());

        Assert.False(timer.IsRunning);
        Assert.Equal(2, timer.CheckpointElapsedTimes.Count);
        Assert.Equal(TimeSpan.FromSeconds(15), timer.CurrentElapsedTime);
    }
}
