using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game's minigame and menu helpers: the speedrun clock and the Save Them grid's pathfinding.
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

    [Fact]
    public void SaveThemPathfindingGoesAroundWalls()
    {
        // 5 x 3 grid of unit cells; a wall at x = 2 on rows 0 and 1 leaves only row 2 open.
        var grid = new Grid(5, 3, 1f, Vector3.zero);
        var cells = new List<Grid_Cell>();
        for (int y = 0; y < 2; y++)
        {
            var cell = new GameObject("Wall").AddComponent<Grid_Cell>();
            cell.SetCell(2, y);
            cell.ChangeCellType(GridCellType.Wall);
            cells.Add(cell);
        }
        grid.SetCells(cells);

        var path = new Grid_Pathfinding(grid).FindPath(new Vector3(0.5f, 0.5f), new Vector3(4.5f, 0.5f));

        Assert.NotNull(path);
        Assert.Equal(8, path.Count);
        Assert.Equal(new Vector3(4.5f, 0.5f), path[path.Count - 1]);
        Assert.Contains(new Vector3(2.5f, 2.5f), path);
        Assert.DoesNotContain(new Vector3(2.5f, 0.5f), path);
        Assert.DoesNotContain(new Vector3(2.5f, 1.5f), path);
    }

    [Fact]
    public void SaveThemPathfindingFindsNoWayThroughAFullWall()
    {
        var grid = new Grid(3, 2, 1f, Vector3.zero);
        var cells = new List<Grid_Cell>();
        for (int y = 0; y < 2; y++)
        {
            var cell = new GameObject("Wall").AddComponent<Grid_Cell>();
            cell.SetCell(1, y);
            cell.ChangeCellType(GridCellType.Wall);
            cells.Add(cell);
        }
        grid.SetCells(cells);

        Assert.Null(new Grid_Pathfinding(grid).FindPath(new Vector3(0.5f, 0.5f), new Vector3(2.5f, 0.5f)));
    }
}
