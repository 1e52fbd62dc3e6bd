// The game's own missing type: what ends a queued AIActionInfo (its duration, the action itself, its animation, or the controller's own code).
namespace ZALRIVAN
{
    public enum AIActionEndType
    {
        Duration,
        EndOfAction,
        EndOfAnimation,
        Custom
    }
}
