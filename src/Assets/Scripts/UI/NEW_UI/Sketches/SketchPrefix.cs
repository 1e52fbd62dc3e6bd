// The game's own type: a sketch's group, read from the part after '-' in a sketch slot's name.
public enum SketchPrefix
{
    A,
    B,
    C,
}
