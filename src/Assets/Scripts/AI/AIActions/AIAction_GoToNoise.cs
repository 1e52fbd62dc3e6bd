/*
 * Walks the AI toward the latest noise known to the NoiseSystem singleton. Start halts the agent
 * and aims at the noisy room and the NavMesh point nearest the noise. Execute keeps re-aiming
 * until the AI arrives or the timer runs out, and End clears the target room.
 */
namespace ZALRIVAN.AI
{
    using UnityEngine;

    public class AIAction_GoToNoise : AIAction
    {
        [SerializeField] protected int id = 9;

        public AIAction_GoToNoise(AI ai) : base()
        {
            this.ai = ai;
        }

        public override void Start()
        {
            ai.navmesh_agent.isStopped = true;
            timer?.Reset();
            ai.target_room = SingletonMB<NoiseSystem>.Instance?.NoisyRoom ?? string.Empty;
            ai.target_position = NavMeshAIHelper.GrabNearestPosition(NoiseSystem.NoisePosition);
            ai.movement_delay.Expire();
        }

        public override void Execute()
        {
            // Copying the AI's height into the target makes the arrival check horizontal, so a
            // height gap from NavMesh sampling cannot hold the distance above 0.05.
            ai.target_position.y = ai.current_position.y;

            // With no timer, the null-conditional gives null, which is not false, so only arrival
            // ends the action.
            if (Vector3.Distance(ai.current_position, ai.target_position) <= 0.05f || timer?.Run() == false)
            {
                ai.target_room = string.Empty;
                ai.navmesh_agent.isStopped = true;
                SetState(AIActionState.End);
                return;
            }

            // AI hasn't reached the target yet, keep going after a little moment.
            if (!ai.movement_delay.Run())
            {
                // The target is read again here, so a newer noise moves the destination while the
                // AI is walking.
                ai.target_room = SingletonMB<NoiseSystem>.Instance?.NoisyRoom ?? string.Empty;
                ai.target_position = NavMeshAIHelper.GrabNearestPosition(NoiseSystem.NoisePosition);
                ai.navmesh_agent.SetDestination(ai.target_position);
            }
        }

        public override void End()
        {
            ai.target_room = string.Empty;
        }
    }
}
