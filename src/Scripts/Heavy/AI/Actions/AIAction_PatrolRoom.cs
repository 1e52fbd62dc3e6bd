/*
 * Holds AIAction_PatrolRoomDone, which halts the agent and on its first Execute calls
 * TrySetTargetToNextRoom on the AI's patrol path. It then sets End straight away, so the call
 * happens once per queued instance.
 */
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AIAction_PatrolRoomDone : AIAction
    {
        [SerializeField] protected int id = 7;

        public AIAction_PatrolRoomDone(AI ai)
        {
            this.ai = ai;
        }

        public override void Start()
        {
            ai.navmesh_agent.isStopped = true;
            timer?.Reset();

            ai.movement_delay.Expire();
        }
        public override void Execute()
        {
            ai.patrol_path.TrySetTargetToNextRoom();
            SetState(AIActionState.End);

            return;
        }

        public override void End()
        {
            ai.target_room = string.Empty;
        }
    }
}
