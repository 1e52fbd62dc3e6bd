// The game's own missing types: Purple Bonnie's AI state (UNKNOWN is never saved) and the kind of a hiding spot, which indexes her per-kind sprites and effects.
public enum PurpleBonnieState
{
    UNKNOWN = -1,
    Uninitialized,
    Idling,
    Hiding,
    GrabOswald,
    Stunned
}

public enum PurpleBonnieHidingSpotType
{
}
