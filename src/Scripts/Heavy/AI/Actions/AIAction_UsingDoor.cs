/*
 * Waits while the character passes through a door; AINavMeshManager.Update queues it at the front
 * of the queue. With a duration it ends when timer.Run() returns false; without one, Execute never
 * ends it. Start, unlike most actions, does not stop the agent, and End resets current_door,
 * next_room and target_room.
 */
using UnityEngine;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AIAction_UsingDoor : AIAction
    {
        [SerializeField] protected int id = 24;

        public AIAction_UsingDoor(AI ai)
        {
            this.ai = ai;
        }
        public AIAction_UsingDoor(AI ai, float duration)
        {
            this.ai = ai;
            this.timer = new Timer(duration, 1, false);
        }

        public override void Start()
        {
            timer?.Reset();

            ai.movement_delay.Expire();
        }
        public override void Execute()
        {
            if(timer?.Run() == false) { SetState(AIActionState.End); }
        }

        public override void End()
        {
            ai.current_door = new AINavMeshManager.DoorUseInfo(){ doorUsed = null, isEntering = false, hasExternalAnimation = false };
            ai.next_room = string.Empty;
            ai.target_room = string.Empty;
        }
    }
}
