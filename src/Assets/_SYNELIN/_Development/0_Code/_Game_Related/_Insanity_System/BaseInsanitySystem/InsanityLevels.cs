// The game's own missing type: the player's insanity level, in rising order (BaseInsanitySystem casts its threshold index to it).
public enum InsanityLevels
{
    NONE,
    LOW,
    MEDIUM,
    HIGH
}
