/*
 * Holds the runtime state of one NavMesh-driven character. That state is its GameObject and
 * NavMeshAgent, a queue of AIAction objects whose index 0 is the action being run, and room and
 * door fields that AINavMeshManager and the actions read and write. It also holds a patrol path
 * and a timer built from delay_max that actions share to pace SetDestination calls.
 * AINavMeshManager creates each AI and, every frame, advances only the front action; new work is
 * pushed to the front.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    [Serializable]
    public class AI
    {
        /// <summary>
        /// Passed as both constructor arguments of the shared movement-delay timer.
        /// </summary>
        private const float delay_max = 1f;
        private GameObject obj_reference;
        private NavMeshAgent obj_navmesh_agent;
        private string id;
        /// <summary>
        /// Front-first queue: index 0 is the current action, and InsertAction and InsertActions
        /// place new work ahead of it.
        /// </summary>
        private List<AIAction> queued_actions;
        private GeneratedPatrolPath generated_patrol_path;
        private Timer obj_navmesh_agent_setdestination_delay;

        public AINavMeshManager.DoorUseInfo current_door;
        public float door_usage_duration = 3;
        /// <summary>
        /// AINavMeshManager rewrites current_room every frame from a downward raycast; next_room
        /// and current_door are set when a door crossing is detected and reset by
        /// AIAction_UsingDoor.End.
        /// </summary>
        public string next_room, current_room, target_room;

        public Vector3 target_position;
        public Vector3 current_position { get { return obj_reference.transform.position; } }
        public GeneratedPatrolPath patrol_path { get { return generated_patrol_path; } }
        public NavMeshAgent navmesh_agent { get { return obj_navmesh_agent; } }
        public GameObject ObjectReference { get => obj_reference; }
        public Timer movement_delay { get => obj_navmesh_agent_setdestination_delay; }

        public AI(GameObject obj_reference, string id, AIAction[] actions = null, string patrolDataToLoad = "")
        {
            this.obj_reference = obj_reference;
            // The object must carry a NavMeshAgent, since the next line dereferences the result.
            this.obj_navmesh_agent = obj_reference.GetComponent<NavMeshAgent>();
            // With automatic traversal off, the agent stops on off-mesh links, which is the
            // condition AINavMeshManager.Update looks for before queuing a door action.
            this.obj_navmesh_agent.autoTraverseOffMeshLink = false;

            this.id = id;
            // Copies the array into a new list, so later changes to the caller's array do not
            // reach the queue.
            this.queued_actions = actions != null ? new List<AIAction>(actions) : new List<AIAction>();
            this.generated_patrol_path = new GeneratedPatrolPath(PatrolPathContainer.GetPatrolPathData(patrolDataToLoad));
            this.obj_navmesh_agent_setdestination_delay = new Timer(delay_max, delay_max, false);
        }


        public GameObject Reference { get { return obj_reference; } }
        public string Identifier { get { return id; } }

        public bool HasQueuedActions { get { return QueuedActionsCount > 0; } }
        public int QueuedActionsCount { get { return queued_actions?.Count ?? 0; } }

        public void ClearActions()
        {
            // Every queued action, started or not, gets onEnd and End before the queue is emptied.
            foreach (AIAction action in queued_actions)
            {
                action.onEnd?.Invoke(action.GetID());
                action.End();
            }
            queued_actions.Clear();
        }
        public AIAction GetCurrentAction()
        {
            return HasQueuedActions ? queued_actions[0] : null;
        }
        public AIAction[] GetActions()
        {
            return queued_actions?.ToArray() ?? new AIAction[0];
        }
        public void InsertAction(AIAction action)
        {
            // The displaced action keeps its state, so once this one is removed it resumes in
            // Execute without a second Start.
            queued_actions.Insert(0, action);
        }
        public void InsertActions(params AIAction[] action)
        {
            queued_actions.InsertRange(0, action);
        }
        public void RemoveFirstAction()
        {
            if (HasQueuedActions)
            {
                queued_actions.RemoveAt(0);
            }
        }
        public void RemoveLastAction()
        {
            if (HasQueuedActions)
            {
                queued_actions.RemoveAt(QueuedActionsCount - 1);
            }
        }

        private GameObject DEBUG_REFERENCE {
            get { return obj_reference; }
        }
        private string DEBUG_IDENTIFIER {
            get { return id; }
        }
        private AIAction DEBUG_CURRENT_ACTION {
            get { return GetCurrentAction(); }
        }
        private IEnumerable<AIAction> DEBUG_ACTIONS {
            get { return queued_actions; }
        }
    }
}
