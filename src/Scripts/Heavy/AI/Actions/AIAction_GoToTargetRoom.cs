/*
 * Sends the character to the position NavMeshLocations gives for a named room, snapped to the
 * nearest NavMesh point. Unlike the player-following actions, the target is fixed once in Start.
 * Execute only resends that destination on ticks where the movement delay's Run() returns false.
 * It ends within 0.05 units horizontally or once the optional timer's Run() returns false.
 */
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AIAction_GoToTargetRoom : AIAction
    {
        [SerializeField] protected int id = 2;
        private string room;

        public AIAction_GoToTargetRoom(AI ai, string room)
        {
            this.ai = ai;
            this.room = room;
            // Written at construction as well as in Start, so target_room already names the room
            // while the action waits in the queue.
            this.ai.target_room = room;
        }
        public AIAction_GoToTargetRoom(AI ai, string room, float duration)
        {
            this.ai = ai;
            this.room = room;
            this.ai.target_room = room;
            this.timer = new Timer(duration, 1, false);
        }


        public override void Start()
        {
            ai.navmesh_agent.isStopped = true;
            timer?.Reset();

            ai.target_room = room;
            NavMeshLocations.TryGetPositionOfRoom(ai.target_room, out ai.target_position);
            ai.target_position = NavMeshAIHelper.GrabNearestPosition(ai.target_position);

            ai.movement_delay.Expire();
        }
        public override void Execute()
        {
            ai.target_position.y = ai.current_position.y;

            if (Vector3.Distance(ai.current_position, ai.target_position) <= 0.05f || timer?.Run() == false)
            {
                ai.target_room = string.Empty;
                ai.navmesh_agent.isStopped = true;
                SetState(AIActionState.End);
                return;
            }
            else
            {
                if (ai.movement_delay.Run() == false)
                {
                    ai.navmesh_agent.SetDestination(ai.target_position);
                }
            }
        }

        public override void End()
        {
            ai.target_room = string.Empty;
        }
    }
}
