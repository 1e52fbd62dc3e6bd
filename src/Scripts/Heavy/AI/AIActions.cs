// The game's own missing type: the actions an AI can queue (AIActionInfo.actions), and the name `AI` that global-namespace callers use for ZALRIVAN.AI.
global using AI = ZALRIVAN.AI;

namespace ZALRIVAN.AI
{
    public enum AIActions
    {
        Idle,
        IdleBusy,
        IdleBlind,
        IdleLookAround,
        IdleScream,
        IdleLaugh,
        IdleLaughChance,
        IdleSearching,
        IdleWaitDialogue,
        LoopState,
        RoomRoaming,
        RoomRoamingBlind,
        RoomRoamingNearPlayer,
        GoPatrolling,
        PatrolRoomDone,
        PatrolRoomDoneNoDecision,
        GoToTargetRoom,
        GoToTargetRoomBlind,
        GoToPlayer,
        GoToPlayerSlow,
        GoToPlayerRoom,
        GoToPlayerProximity,
        TryingToUseDoor,
        IsWalkingToDoorknob,
        IsTurningKnob,
        UseDoor,
        UsingDoor,
        Alerted,
        CreateNoise,
        GoToNoise,
        PurifyNoise,
        GoToNoiseMaker,
        NoiseMakerStomp,
        NoiseMakerSwing,
        GotoLureItem,
        GrabLureItem,
        GrabLureItemActual,
        GoToNearHidingSpot,
        SearchHidingSpot,
        SearchHidingSpotDone,
        GoToOswaldHidingSpot,
        HideInHidingSpot,
        HidingInHidingSpot,
        HasOswaldHostage_QuickTime,
        BonnieTyingUpIgnorePlayer
    }
}
