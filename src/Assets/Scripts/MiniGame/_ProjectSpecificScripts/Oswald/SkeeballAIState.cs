// The game's own type: the steps of Oswald's skeeball turn, in the order that SkeeballAI cycles through them.
public enum SkeeballAIState
{
    Idle,
    Charge,
    TakeAim,
    Shoot,
}
