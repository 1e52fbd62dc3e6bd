/*
 * One-shot action: Start halts the NavMesh agent and resets the timer and movement delay, the
 * first Execute adds a noise of 100 at the AI's position and room and then ends, and End clears
 * the target room.
 */
namespace ZALRIVAN.AI
{
    using UnityEngine;

    public class AIAction_CreateNoise : AIAction
    {
        [SerializeField] protected int id = 10;

        public AIAction_CreateNoise(AI ai) : base()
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
            SingletonMB<NoiseSystem>.Instance.AddNoise(100f, ai.current_position, ai.current_room);
            SetState(AIActionState.End);
        }

        public override void End()
        {
            ai.target_room = string.Empty;
        }
    }
}
