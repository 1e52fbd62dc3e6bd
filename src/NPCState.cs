// The game's own missing type: an NPC's AI state (queued by NPCController, saved per level).
public enum NPCState
{
    Uninitialized,
    Idling,
    Patrolling,
    Roaming,
    Talking
}
