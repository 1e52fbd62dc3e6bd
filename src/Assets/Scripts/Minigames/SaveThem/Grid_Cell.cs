// The game's own type: one cell of the Save Them grid, its coordinates and whether it is a wall.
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

    public void SetCell(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public void ChangeCellType(GridCellType type) => cellType = type;

    public void PassGrid(Grid grid) => this.grid = grid;
}
