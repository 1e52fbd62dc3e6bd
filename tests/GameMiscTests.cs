using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's minigame helpers: the Save Them grid's pathfinding.
public class GameMiscTests : GameTest
{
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
