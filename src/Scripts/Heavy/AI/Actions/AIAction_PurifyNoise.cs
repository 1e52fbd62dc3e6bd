/*
 * One-shot action: after Start halts the agent, the first Execute calls BonniePurified on the
 * NoiseSystem singleton when the instance is not null and immediately sets End, so the call is
 * made once per queued instance.
 */
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AIAction_PurifyNoise : AIAction
    {
        [SerializeField] protected int id = 11;

        public AIAction_PurifyNoise(AI ai)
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
            SingletonMB<NoiseSystem>.Instance?.BonniePurified();
            SetState(AIActionState.End);
        }

        public override void End()
        {
            ai.target_room = string.Empty;
        }
    }
}
