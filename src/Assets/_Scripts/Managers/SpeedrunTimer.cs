// The game's own type: a speedrun's clock, run time split at checkpoints, kept in the save as bytes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SpeedrunTimer
{
    /// <summary>
    /// Run time banked before the clock was last started; while it is running, the time since
    /// startedAt is added on top.
    /// </summary>
    private TimeSpan stoppedElapsed;
    private double startedAt;
    private readonly List<TimeSpan> checkpointElapsedTimes = new List<TimeSpan>();

    public bool IsRunning { get; private set; }

    // Duration of each finished segment, in order.
    public IReadOnlyList<TimeSpan> CheckpointElapsedTimes => checkpointElapsedTimes;

    /// <summary>
    /// Uses real time since startup, so the clock keeps going while Time.timeScale is zero.
    /// </summary>
    public TimeSpan TotalElapsedTime => IsRunning
        ? stoppedElapsed + TimeSpan.FromSeconds(Time.realtimeSinceStartupAsDouble - startedAt)
        : stoppedElapsed;

    // Time since the last checkpoint.
    public TimeSpan CurrentElapsedTime
    {
        get
        {
            // Example: 90 s in total with segments of 30 s and 40 s leaves 20 s for the current
            // one.
            var elapsed = TotalElapsedTime;
            foreach (var segment in checkpointElapsedTimes)
                elapsed -= segment;
            return elapsed;
        }
    }

    public void Start()
    {
        // A second Start while running does not reset the clock.
        if (IsRunning)
            return;
        startedAt = Time.realtimeSinceStartupAsDouble;
        IsRunning = true;
    }

    public void Pause()
    {
        if (!IsRunning)
            return;
        stoppedElapsed = TotalElapsedTime;
        IsRunning = false;
    }

    /// <summary>
    /// Stopping only pauses; the time and segments are kept.
    /// </summary>
    public void Stop() => Pause();

    public void SaveCheckpoint() => checkpointElapsedTimes.Add(CurrentElapsedTime);

    // Layout: total ticks (long), segment count (int), each segment's ticks (long).
    public byte[] Serialize()
    {
        var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
        {
            // A running clock is saved with the time up to now.
            writer.Write(TotalElapsedTime.Ticks);
            writer.Write(checkpointElapsedTimes.Count);
            foreach (var segment in checkpointElapsedTimes)
                writer.Write(segment.Ticks);
        }
        // ToArray still returns the bytes after the writer has closed the stream.
        return stream.ToArray();
    }

    public static SpeedrunTimer Deserialize(byte[] data)
    {
        var timer = new SpeedrunTimer();
        using var reader = new BinaryReader(new MemoryStream(data));
        // The loaded timer is paused with the saved total; Start resumes counting from it.
        timer.stoppedElapsed = TimeSpan.FromTicks(reader.ReadInt64());
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
            timer.checkpointElapsedTimes.Add(TimeSpan.FromTicks(reader.ReadInt64()));
        return timer;
    }
}
