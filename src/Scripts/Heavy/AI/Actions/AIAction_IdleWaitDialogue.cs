/*
 * Keeps the character stopped while a dialogue text box is showing: Execute sets End once a
 * TextBox singleton exists and its IsInView is false. With no TextBox instance the action keeps
 * waiting, and since no timer is ever created, the Reset in Start does nothing.
 */
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AIAction_IdleWaitDialogue : AIAction
    {
        [SerializeField] protected int id = 14;

        public AIAction_IdleWaitDialogue(AI ai)
        {
            this.ai = ai;
        }


        public override void Start()
        {
            timer?.Reset();

            ai.movement_delay.Expire();
            ai.navmesh_agent.isStopped = true;
        }
        public override void Execute()
        {
            if(SingletonMB<TextBox>.Instance && SingletonMB<TextBox>.Instance.IsInView == false)
            {
                SetState(AIActionState.End); 
            }
        }

        public override void End()
        {
            ai.target_room = string.Empty;
        }
    }
}
