/*
 * Stands still for the given duration: Start halts the agent and restarts the timer, Execute moves
 * the action to End when timer.Run() returns false, and End empties target_room; the constructor
 * always creates the timer.
 */
using UnityEngine;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AIAction_IdleBlind : AIAction
    {
        [SerializeField] protected int id = 27;

        public AIAction_IdleBlind(AI ai, float duration)
        {
            this.ai = ai;
            this.timer = new Timer(duration, 1, false);
        }


        public override void Start()
        {
            ai.navmesh_agent.isStopped = true;
            timer?.Reset();

            ai.movement_delay.Expire();
        }
        public override void Execute()
        {
            if(timer?.Run() == false) { SetState(AIActionState.End); }
        }

        public override void End()
        {
            ai.target_room = string.Empty;
        }
    }
}
