// The game's own missing type: the shared state of an AnimatronicController, which Bonnie's and Chica's own states convert to and from.
public enum AnimatronicState
{
    Uninitialized,
    Idling,
    Patrolling,
    Lured,
    Chasing,
    Searching,
    Holding,
    Spawning,
    Alerted,
    Hungry,
    Screaming,
    FoodSatisfied
}
