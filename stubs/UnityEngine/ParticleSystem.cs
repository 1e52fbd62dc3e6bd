// Stand-in for the Unity engine: ParticleSystem. No particles are made; it plays from when it is enabled
// (play on awake) or Play is called until Stop, as a looping system does, and Play and Stop reach its children.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;

        public bool isPlaying => m_Playing;

        public void Play()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true)) system.m_Playing = true;
        }

        public void Stop()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true)) system.m_Playing = false;
        }

        /// <summary>
        /// Unity plays on enable only when playOnAwake is set.
        /// </summary>
        internal override void OnEngineEnabledChanged(bool enabled) => m_Playing = enabled;
    }
}
