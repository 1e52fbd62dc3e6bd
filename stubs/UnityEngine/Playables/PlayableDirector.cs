// Stand-in for Unity's timeline player (UnityEngine.Playables): PlayableDirector, its graph and root playable.
// Nothing is played: a director plays from when it is enabled (play on awake) or Play is called, its time
// advancing each frame at its root playable's speed, until Stop or its duration (the timeline asset's length,
// which the host sets), raising played, paused and stopped.
using System;

namespace UnityEngine.Playables
{
    public struct Playable
    {
        internal PlayableDirector m_Director;

        public double GetSpeed() => m_Director != null ? m_Director.m_Speed : 0.0;

        public void SetSpeed(double value)
        {
            if (m_Director != null) m_Director.m_Speed = value;
        }
    }

    public struct PlayableGraph
    {
        internal PlayableDirector m_Director;

        public Playable GetRootPlayable(int index) => new Playable { m_Director = m_Director };
    }

    public class PlayableDirector : Behaviour
    {
        [NonSerialized] internal double m_Speed = 1.0;
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Unity's duration has no setter. Here it starts at 0, so a director stops on its first
        /// update unless the host sets it.
        /// </summary>
        public double duration { get; set; }
        [field: NonSerialized] public double time { get; set; }

        public PlayableGraph playableGraph => new PlayableGraph { m_Director = this };

        public void Play()
        {
            if (m_Playing && !m_Paused) return;
            if (!m_Playing) m_Speed = 1.0;
            m_Playing = true;
            m_Paused = false;
            played?.Invoke(this);
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            paused?.Invoke(this);
        }

        public void Stop()
        {
            if (!m_Playing) return;
            m_Playing = m_Paused = false;
            time = 0.0;
            stopped?.Invoke(this);
        }

        internal override bool Ticks => true;

        internal override void EngineUpdate()
        {
            if (!m_Playing || m_Paused || !isActiveAndEnabled) return;
            time += Time.deltaTime * m_Speed;
            if (time >= duration) Stop();
        }

        internal override void OnEngineEnabledChanged(bool enabled)
        {
            if (enabled && playOnAwake) Play();
            else if (!enabled) Stop();
        }
    }
}
