/*
 * Singleton MonoBehaviour that owns every AI, keeping each one both in a list for per-frame
 * iteration and in a dictionary keyed by identifier for lookup. Each Update handles every AI in
 * three steps, in order. It detects an off-mesh-link crossing into another room and pushes an
 * AIAction_UsingDoor to the front of the queue. It then refreshes current_room from a downward
 * raycast and advances the front action by one state step. GetDoorInUse maps a pair of room names
 * to a door in LocationManager's visible room.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public class AINavMeshManager : SingletonMB<AINavMeshManager>
    {
        private LayerMask FloorLayer;
        private LayerMask RoomLayer;
        private List<AI> ListOfAIs = new List<AI>();
        private Dictionary<string, AI> LUT = new Dictionary<string, AI>();
        
        public void CreateAI(GameObject obj, string id, AIAction[] actions = null)
        {
            _Add_AI(obj, id, actions);
        }

        private void Start()
        {
            FloorLayer = (1 << LayerMask.NameToLayer("Floor"));
            RoomLayer = (1 << LayerMask.NameToLayer("Room"));
        }

        /// <summary>
        /// Returns whether a non-null AI was found; the error is logged only when supressError is
        /// false.
        /// </summary>
        public bool TryGetAI(string id, out AI ai, bool supressError = true)
        {
            ai = null;
            bool found = LUT.TryGetValue(id, out ai);
            if(!found && supressError == false)
            {
                Log.Error("AINavMeshManager: Trying to grab AI failed. Identifier missing. Did you forget to generate and add AI into the manager?");
            }
            return ai != null;
        }
        /// <summary>
        /// Creates the AI without a patrol data name, then registers it in both the list and the
        /// lookup under its identifier.
        /// </summary>
        private void _Add_AI(GameObject obj, string id, AIAction[] actions = null)
        {
            if(LUT.ContainsKey(id)) { Log.Error("AINavMeshManager: Trying to add AI failed. Identifier already exists in the list. Did you perhaps already created an AI with the same name previously?"); }

            AI ai = new AI(obj, id, actions);
            ListOfAIs.Add(ai);
            LUT.Add(ai.Identifier, ai);
        }
        private void _Remove_AI(string id)
        {
            // Ends every queued action through ClearActions before dropping the AI from both
            // collections.
            if(LUT.TryGetValue(id, out AI ai))
            {
                ai.ClearActions();

                ListOfAIs.Remove(ai);
                LUT.Remove(ai.Identifier);

                Log.Message($"AINavMeshManager: Successfully removed AI {ai.Identifier}.");
                return;
            }

            Log.Warning($"AINavMeshManager: Trying to remove AI {id} but no AI with such name existed.");
        }

        /// <summary>
        /// Scans the visible room's doors in list order and returns the first whose name contains
        /// the other room. Example: with currentRoom "RoomA" equal to Oswald.CurrentRoom and
        /// nextRoom "RoomB", a door named "Door_RoomB" comes back with isEntering false. If
        /// nextRoom instead equals Oswald.CurrentRoom, a door containing "RoomA" comes back with
        /// isEntering true.
        /// </summary>
        public static DoorUseInfo GetDoorInUse(string currentRoom, string nextRoom)
        {
            var interactables = SingletonMB<LocationManager>.Instance.VisibleRoom.InteractableDoors;
            foreach (var x in interactables)
            {
                if(currentRoom == Oswald.CurrentRoom && x.name.Contains(nextRoom))
                {
                    var current_door = new DoorUseInfo
                    {
                        doorUsed = x,
                        isEntering = false,
                        hasExternalAnimation = x.HasComponent<BonnieDoorExplicitAnimationEndEvent>()
                    };

                    return current_door;
                }
                else if(nextRoom == Oswald.CurrentRoom && x.name.Contains(currentRoom))
                {
                    var current_door = new DoorUseInfo
                    {
                        doorUsed = x,
                        isEntering = true,
                        hasExternalAnimation = x.HasComponent<BonnieDoorExplicitAnimationEndEvent>()
                    };

                    return current_door;
                }
            }

            {
                // No match: a DoorUseInfo with a null door and both flags false.
                var current_door = new DoorUseInfo
                {
                    doorUsed = null,
                    isEntering = false,
                    hasExternalAnimation = false
                };

                return current_door;
            }
        }


        private void Update()
        {
            foreach (AI ai in ListOfAIs)
            {
                // Runs while the agent sits on an off-mesh link with a path, unless the front
                // action converts to AIActions.UsingDoor.
                if(ai.navmesh_agent.isOnOffMeshLink && ai.navmesh_agent.hasPath && (ai.GetCurrentAction() == null || (AIActions)ai.GetCurrentAction() != AIActions.UsingDoor))
                {
                    // Finds the room under the first path corner by casting 3 units down on the
                    // Room layer; a name different from current_room means the link leads into
                    // another room.
                    if(Physics.Raycast(ai.navmesh_agent.path.corners[0], Vector3.down, out var hit, 3, RoomLayer))
                    {
                        if(hit.transform.name != ai.current_room)
                        {
                            ai.next_room = hit.transform.name;
                            ai.current_door = GetDoorInUse(ai.current_room, ai.next_room);

                            // Doors with BonnieDoorExplicitAnimationEndEvent get an untimed
                            // AIAction_UsingDoor, whose own Execute never ends it; other cases get
                            // a timed one.
                            if(ai.current_door.doorUsed && ai.current_door.doorUsed.HasComponent<BonnieDoorExplicitAnimationEndEvent>()) 
                            { 
                                ai.current_door.doorUsed.PlayDoorOpenAnimation(ai.current_door.isEntering, true);
                                ai.InsertAction(new AIAction_UsingDoor(ai));
                            }
                            else
                            {
                                float doorDuration = ai.door_usage_duration;
                                if(Oswald.CurrentRoom == ai.next_room)
                                {
                                    // When next_room is Oswald.CurrentRoom the door time is at
                                    // least 1.6: a door_usage_duration of 1 becomes 1.6, while the
                                    // default 3 stays 3.
                                    doorDuration = Mathf.Max(doorDuration, 1.6f);
                                }
                                
                                if(ai.current_door.doorUsed)
                                {
                                    ai.current_door.doorUsed.PlayDoorOpenAnimation(true);
                                }
                                ai.InsertAction(new AIAction_UsingDoor(ai, doorDuration));
                            }
                        }
                    }
                }

                // Casts 5 units down from 1 unit above the character; if nothing on the Room layer
                // is hit, current_room keeps its last value.
                if(Physics.Raycast(ai.current_position + Vector3.up, Vector3.down, out var hit0, 5, RoomLayer))
                {
                    ai.current_room = hit0.collider.name;
                }

                // One state step per AI per frame: Start runs and moves the action to Execute,
                // Execute repeats until the action sets End, and End runs and dequeues it, so
                // starting and ending each take a frame of their own.
                if(ai.HasQueuedActions)
                {
                    AIAction action = ai.GetCurrentAction();
                    switch(action.GetState())
                    {
                        case AIActionState.Start:
                        {
                            action.onStart?.Invoke(action.GetID());
                            action.Start();
                            action.SetState(AIActionState.Execute);
                        }
                        break;
                        case AIActionState.Execute:
                        {
                            action.onExecute?.Invoke(action.GetID());
                            action.Execute();
                        }
                        break;
                        case AIActionState.End:
                        {
                            action.onEnd?.Invoke(action.GetID());
                            action.End();
                            ai.RemoveFirstAction();
                        }
                        break;
                    }
                }
            }   
        }

        /// <summary>
        /// Passed by value; AIAction_UsingDoor.End replaces an AI's copy with a null door and both
        /// flags false.
        /// </summary>
        public struct DoorUseInfo
        {
            public InteractableDoor doorUsed;
            public bool isEntering;
            public bool hasExternalAnimation;
        }
    }
}
