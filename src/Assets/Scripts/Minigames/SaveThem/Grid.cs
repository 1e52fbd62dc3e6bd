// The game's own type: the Save Them minigame's grid, cells of one size laid from an origin, and which of them are walls.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Grid
{
    [SerializeField] private int width;
    [SerializeField] private int height;
    [SerializeField] private float cellSize;
    [SerializeField] private Vector3 origin;

    private Grid_Cell[,] cells;

    public Grid(int width, int height, float cellSize, Vector3 origin)
    {
        this.width = width;
        this.height = height;
        this.cellSize = cellSize;
        this.origin = origin;
        cells = new Grid_Cell[width, height];
    }

    public int Width => width;
    public int Height => height;
    public float CellSize => cellSize;

    // Lower-left corner of the cell.
    public Vector2 GetWorldPosition(int x, int y) => origin + new Vector3(x, y) * cellSize;

    /// <summary>
    /// Example: origin (0,0,0) and cell size 2 put cell (1,3)'s corner at (2,6) and its centre at
    /// (3,7); the origin's z is dropped by the Vector2 corner.
    /// </summary>
    public Vector3 GetCellCenter(int x, int y) => (Vector3)GetWorldPosition(x, y) + new Vector3(cellSize, cellSize) * 0.5f;

    public bool TryGetXY(Vector3 worldPosition, out int x, out int y)
    {
        // Flooring puts a point on a cell's lower or left edge into that cell, and a point just
        // left of or below the origin at -1, which IsInside rejects.
        x = Mathf.FloorToInt((worldPosition.x - origin.x) / cellSize);
        y = Mathf.FloorToInt((worldPosition.y - origin.y) / cellSize);
        return IsInside(x, y);
    }

    public bool IsInside(int x, int y) => x >= 0 && y >= 0 && x < width && y < height;

    public void SetCells(List<Grid_Cell> list)
    {
        // Remakes the array from the stored size when it is null; null or outside cells are
        // skipped, and a later cell with the same coordinates replaces an earlier one.
        cells ??= new Grid_Cell[width, height];
        foreach (var cell in list)
            if (cell != null && IsInside(cell.X, cell.Y))
                cells[cell.X, cell.Y] = cell;
    }

    public bool IsWalkable(int x, int y)
    {
        if (!IsInside(x, y))
            return false;
        var cell = cells?[x, y];
        // Cells never set count as open.
        return cell == null || cell.CellType != GridCellType.Wall;
    }
}
