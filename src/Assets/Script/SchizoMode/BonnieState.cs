// The game's own missing type: Bonnie's AI state (converted to and from AnimatronicState, saved per level; UNKNOWN is never saved).
public enum BonnieState
{
    UNKNOWN = -1,
    Uninitialized,
    Idling,
    Patrolling,
    Lured,
    Chasing,
    Searching,
    Holding,
    Spawning
}
