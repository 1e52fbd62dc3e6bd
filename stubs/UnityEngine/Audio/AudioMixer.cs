// Stand-in for Unity's audio mixer (UnityEngine.Audio): AudioMixer, its groups and snapshots. Nothing is
// mixed: a mixer keeps the exposed parameters that the code sets and the snapshot it moved to. Which mixer a
// group or snapshot belongs to is the imported asset's data, which the host sets.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();
        internal AudioMixerSnapshot m_Snapshot;

        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }

        // False for a parameter that was never set.
        public bool GetFloat(string name, out float value) => m_Parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer.m_Snapshot = this;
        }
    }
}
