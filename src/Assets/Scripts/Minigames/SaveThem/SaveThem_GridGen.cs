/*
 * Builds a grid of cell objects in the editor and hands it to the SaveThem_MiniGame on the same
 * object. CreateGrid clears any earlier cells and makes a Grid from the serialized size and
 * origin. It then creates one cell per coordinate under the origin and marks each cell that
 * overlaps the obstacle layer as a wall. The finished list goes to the minigame through PassGrid.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SaveThem_GridGen : MonoBehaviour
{
    #region VARIABLES

    private SaveThem_MiniGame _BaseScript = null;

    // COLL CHECK //

    RaycastHit _SphereCast;
    [SerializeField] private float _CollCheckRadius;
    [SerializeField] private LayerMask _ObstacleMask;

    // GRID //
    [SerializeField] private int _GridWidth;
    [SerializeField] private int _GridHeight;
    [SerializeField] private float _GridCellSize;

    // CELL //
    [SerializeField] private GameObject _Cell;
    [SerializeField] private List<Grid_Cell> _Cells = new List<Grid_Cell>();

    // OTHER //
    [SerializeField] private GameObject _GridOrigin;
    [SerializeField] private Grid _Grid;


    #endregion

    #region GRID FUNCTIONALITY

    private void CreateGrid()
    {
        if(!_BaseScript) _BaseScript = GetComponent<SaveThem_MiniGame>();

        // Rebuilding clears the earlier cells first, so repeated generation does not stack
        // duplicate cells.
        if(_Grid != null || _Cells.Count > 0) ClearGrid();
        _Grid = new Grid(_GridWidth, _GridHeight, _GridCellSize, _GridOrigin.transform.position);

        // x is the outer loop, so the list is column-major: with height 2 the order is (0,0),
        // (0,1), (1,0), and index = x * height + y.
        for (int x = 0; x < _GridWidth; x++)
        {
            for (int y = 0; y < _GridHeight; y++)
            {
                Vector2 worldPosition = _Grid.GetWorldPosition(x, y);
                Grid_Cell Cell = Instantiate(_Cell, worldPosition, Quaternion.identity, _GridOrigin.transform).GetComponent<Grid_Cell>();
                Cell.SetCell(x, y);
                _Cells.Add(Cell);

                CheckCollision(Cell);
            }
        }

        _BaseScript.PassGrid(_Cells);
    }

    private void CheckCollision(Grid_Cell Cell)
    {
        // The box is centred half a unit right of and above the cell's position, and the zero
        // direction makes it act as an overlap test there.
        RaycastHit2D _SphereCast = Physics2D.BoxCast(new Vector2(Cell.transform.position.x + 0.5f, Cell.transform.position.y + 0.5f),
         new Vector2(0.5f, 0.5f), 0, Vector2.zero, 0.25f, _ObstacleMask);
        
        if(_SphereCast)
        {
            Debug.LogError("CollDetected");
            Cell.ChangeCellType(GridCellType.Wall);
        }
    }

    private void ClearGrid()
    {
        foreach (Grid_Cell CELL in _Cells)
        {
            if (CELL != null)
            {
                // DestroyImmediate is used because Destroy does not remove objects while the
                // editor is not in play mode, and null entries are skipped when a cell was already
                // deleted by hand.
                DestroyImmediate(CELL.gameObject);
            }
        }

        _Cells.Clear();
        _Grid = null;
    }

    #endregion
}
