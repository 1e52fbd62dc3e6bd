// The game's own type: what a cell of the Save Them grid is; Open is the default, walkable one.
public enum GridCellType
{
    Open,
    Wall,
}
