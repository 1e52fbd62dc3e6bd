// LazyMagic (the maker's own library, also named QuameVo): LazyClasses.Timer.
// A countdown that its owner ticks: the first Run() of a frame adds that frame's delta time (scaled, or unscaled
// when asked), times the timer's speed, until maxSeconds is reached; more calls in the same frame add nothing.
using UnityEngine;

namespace LazyMagic.LazyClasses
{
    public class Timer
    {
        float m_MaxSeconds;
        float m_ElapsedSeconds;
        float m_Speed;
        bool m_UseUnscaled;
        bool m_IsRunning;
        int m_LastFrame = -1;

        public Timer() : this(0f) { }

        // from: the speed (1 for real time, 0 to hold still).
        public Timer(float maxSeconds, float from = 1f, bool UseUnscaledTime = false, bool disableAfterComplete = false)
        {
            m_MaxSeconds = Mathf.Max(0f, maxSeconds);
            m_Speed = from;
            m_UseUnscaled = UseUnscaledTime;
        }

        public float maxSeconds => m_MaxSeconds;
        public float elapsedSeconds => m_ElapsedSeconds;
        public float timeRemaining => m_MaxSeconds - m_ElapsedSeconds;
        public float normalizedElapsed => m_MaxSeconds > 0f ? m_ElapsedSeconds / m_MaxSeconds : 1f;
        public float speed => m_Speed;

        // Expired once the elapsed time has reached the duration.
        public bool isExpired => m_ElapsedSeconds >= m_MaxSeconds;

        // Running from the Run that follows a reset (or from ResetAndSimulateRun) until the Run that finds it expired.
        public bool isRunning => m_IsRunning;

        // Advances the timer by this frame's time, once a frame; true while it still runs, false once it has expired.
        public bool Run()
        {
            if (!isExpired && m_LastFrame != Time.frameCount)
            {
                m_LastFrame = Time.frameCount;
                float delta = m_UseUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                m_ElapsedSeconds = Mathf.Min(m_MaxSeconds, m_ElapsedSeconds + delta * m_Speed);
            }
            m_IsRunning = !isExpired;
            return m_IsRunning;
        }

        // Back to zero; it runs again from the next Run.
        public void Reset()
        {
            m_ElapsedSeconds = 0f;
            m_IsRunning = false;
        }

        // Back to zero and already running, as if Run had just been called.
        public void ResetAndSimulateRun()
        {
            m_ElapsedSeconds = 0f;
            m_IsRunning = true;
        }

        // Jumps to the end: the next Run reports it expired.
        public void Expire() => m_ElapsedSeconds = m_MaxSeconds;

        public void SetElapsed(float seconds)
        {
            m_ElapsedSeconds = Mathf.Clamp(seconds, 0f, m_MaxSeconds);
        }

        public void SetSpeed(float speed) => m_Speed = speed;

        public void SetUseUnscaled(bool useUnscaled) => m_UseUnscaled = useUnscaled;
    }
}
