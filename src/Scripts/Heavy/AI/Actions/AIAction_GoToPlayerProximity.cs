/*
 * Moves the character to a random NavMesh position that NavMeshAIHelper.TryGetRandomPosition draws
 * around the Oswald position from GameManager. On each tick where the movement delay's Run()
 * returns false it draws a new point and calls SetDestination. It ends within 0.05 units
 * horizontally of the current point, or once its optional timer's Run() returns false.
 */
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AIAction_GoToPlayerProximity : AIAction
    {
        [SerializeField] protected int id = 3;


        public AIAction_GoToPlayerProximity(AI ai)
        {
            this.ai = ai;  
        }
        public AIAction_GoToPlayerProximity(AI ai, float duration)
        {
            this.ai = ai;
            this.timer = new Timer(duration, 1, false);
        }


        public override void Start()
        {
            ai.navmesh_agent.isStopped = true;
            timer?.Reset();

            ai.target_room = SingletonMB<LocationManager>.Instance.CurrentRoomName;
            // The out argument writes straight into ai.target_position, the field Execute measures
            // arrival against.
            NavMeshAIHelper.TryGetRandomPosition(SingletonMB<GameManager>.Instance.Oswald.Position, 1, out ai.target_position, ai.current_position, 50);

            ai.movement_delay.Expire();
        }
        public override void Execute()
        {
            // Only horizontal distance counts, since the target is moved to the character's own
            // height first.
            ai.target_position.y = ai.current_position.y;

            // With no timer the null-conditional comparison is false, so only arrival ends the
            // action.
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
                    ai.target_room = SingletonMB<LocationManager>.Instance.CurrentRoomName;
                    NavMeshAIHelper.TryGetRandomPosition(SingletonMB<GameManager>.Instance.Oswald.Position, 1, out ai.target_position, ai.current_position, 50);
                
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
