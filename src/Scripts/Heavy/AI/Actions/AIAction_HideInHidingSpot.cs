/*
 * Stops the agent and records LocationManager's current room as target_room. Then, on every
 * Execute, it logs a message and places the character's transform at ai.target_position. Execute
 * never sets End itself, so the action stays at the front until other code changes its state or
 * removes it.
 */
using UnityEngine;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    using Debug = UnityEngine.Debug;

    public class AIAction_HideInHidingSpot : AIAction
    {
        [SerializeField] protected int id = 0;

        public AIAction_HideInHidingSpot(AI ai)
        {
            this.ai = ai;
        }
        public AIAction_HideInHidingSpot(AI ai, float duration)
        {
            this.ai = ai;
            this.timer = new Timer(duration, 1, false);
        }


        public override void Start()
        {
            ai.navmesh_agent.isStopped = true;
            timer?.Reset();

            ai.target_room = SingletonMB<LocationManager>.Instance.CurrentRoomName;

            ai.movement_delay.Expire();
        }
        public override void Execute()
        {
            Debug.Log("Hiding");
            ai.ObjectReference.transform.position = ai.target_position;
        }

        public override void End()
        {
            ai.target_room = string.Empty;
        }
    }
}
