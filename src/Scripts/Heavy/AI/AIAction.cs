/*
 * Base class for a queued AI behaviour: AINavMeshManager calls Start once, Execute each frame
 * after that, and End once the state is End, raising the matching UnityEvent with action_id before
 * each call.
 */
using Newtonsoft.Json;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.AI;

using LazyMagic.LazyClasses;

namespace ZALRIVAN.AI
{
    public abstract class AIAction
    {
        /// <summary>
        /// Null means untimed, so the `timer?.Run() == false` checks in subclasses are never true.
        /// </summary>
        public Timer timer;
        protected AI ai;
        protected int action_id;
        protected AIActionState state;
        public UnityEvent<int> onStart, onExecute, onEnd;

        public abstract void Start();
        public abstract void Execute();
        public abstract void End();

        public void SetAI(AI ai) { this.ai = ai; }
        public AI GetAI() { return ai; }
        public int GetID() { return action_id; }
        public void SetID(int id) { action_id = id; }
        public AIActionState GetState() { return state; }
        public void SetState(AIActionState state) { this.state = state; }

        /// <summary>
        /// Clamps action_id into 0..42 before the cast, so 50 maps to 42 and -3 to 0.
        /// </summary>
        public static implicit operator AIActions(AIAction action) { return (AIActions)Mathf.Clamp(action.action_id, 0, 42); }
    }
}
