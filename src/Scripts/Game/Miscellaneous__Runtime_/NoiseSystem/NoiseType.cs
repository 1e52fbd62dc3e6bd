// The game's own missing type: the kind of a noise the player makes; the first four are the ones NoiseLevelByType generates values for.
public enum NoiseType
{
    Interaction,
    TakingAnObject,
    FailAction,
    Lure,
    Running,
    UsingAnObject,
    CollectItem,
    CollectItemNegative,
    Custom,
    CustomMutable
}
