// The game's own missing type: what an animatronic does once a patrol path is done (PatrolPath.IdealAction).
namespace ZALRIVAN
{
    public enum AIPostPatrolDecision
    {
        KeepPatrolling,
        KeepPatrollingBlind,
        Idle,
        IdleShuffle,
        IdleShuffleBlind,
        IdleHoldStill,
        HoldBusy,
        BonnieSpecial_Night3TyingChild,
        GBonnie_Night3SearchHidingSpot
    }
}
