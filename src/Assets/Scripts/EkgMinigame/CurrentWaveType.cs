/*
 * Marks a trigger zone for one wave shape and reports when an object tagged Player enters or
 * leaves it. The reports go through static events shared by all instances, and handlers receive
 * both the wave type and the reporting zone so they can tell overlapping zones apart.
 */
using System;
using UnityEngine;

namespace EkgMinigame
{
    public class CurrentWaveType : MonoBehaviour
    {
        [SerializeField]
        private WaveType m_type;

        public WaveType Type => m_type;

        /// <summary>
        /// These are static, so one subscription hears every zone; subscribers must remove
        /// themselves, as GoalManager does in OnDestroy.
        /// </summary>
        public static Action<WaveType, CurrentWaveType> OnEnter;
        public static Action<WaveType, CurrentWaveType> OnExit;

        public void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                OnEnter?.Invoke(m_type, this);
            }
        }

        public void OnTriggerExit2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                OnExit?.Invoke(m_type, this);
            }
        }



    }
}
