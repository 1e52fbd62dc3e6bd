/*
 * Stops the agent and expires the movement delay in Start, then does nothing in Execute or End;
 * since it never sets End itself, it remains the front action until other code changes its state
 * or removes it.
 */
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AIAction_HidingInHidingSpot : AIAction
    {
        [SerializeField] protected int id = 1;


        public AIAction_HidingInHidingSpot(AI ai)
        {
            this.ai = ai;  
        }
        public AIAction_HidingInHidingSpot(AI ai, float duration)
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
            
        }

        public override void End()
        {
            
        }
    }
}
