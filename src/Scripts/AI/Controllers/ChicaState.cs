// The game's own missing type: Chica's AI state (converted to and from AnimatronicState, saved per level).
public enum ChicaState
{
    Uninitialized,
    Idling,
    Patrolling,
    Hungry,
    Screaming,
    Lured,
    FoodSatisfied
}
