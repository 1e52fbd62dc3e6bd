// The game's own missing type: a cell of the Save Them minigame's grid, placed in the scene; it knows its place on the grid and whether it is a wall.
using UnityEngine;

public class Grid_Cell : MonoBehaviour
{
    [SerializeField] private int x;
    [SerializeField] private int y;
    [SerializeField] private GridCellType cellType;

    private Grid grid;

    public int X => x;
    public int Y => y;
    public GridCellType CellType => cellType;
    public Grid Grid => grid;

    public void SetCell(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public void ChangeCellType(GridCellType type)
    {
        cellType = type;
    }

    public void PassGrid(Grid grid)
    {
        this.grid = grid;
    }
}
