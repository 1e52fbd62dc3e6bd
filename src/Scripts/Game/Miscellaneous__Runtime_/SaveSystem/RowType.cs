// The game's own type: what a row of the save points list stands for.
public enum RowType
{
    Scene,
}
