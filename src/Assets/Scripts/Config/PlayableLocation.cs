// The game's own missing type: the locations the player can play (in LocationConstants' order, which AsPlayableLocation's clamp relies on).
namespace ZALRIVAN
{
    public enum PlayableLocation
    {
        OswaldsHouse,
        Pizzeria,
        School,
        ClosedMill,
        Library,
        TownSquare
    }
}
