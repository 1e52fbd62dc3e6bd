// The game's own type: the three heights of the vent minigame's heart line.
namespace EkgMinigame
{
    public enum WaveType
    {
        FLAT,
        PEAK,
        VALLEY,
    }
}
