// The game's own missing type: how LocationManager is loading the next room (played, through a vent, from the world map, or seen on CCTV).
namespace ZALRIVAN
{
    public enum RoomLoadType
    {
        Playable,
        Playable_Vent,
        Playable_FromWorldMap,
        CCTV
    }
}
