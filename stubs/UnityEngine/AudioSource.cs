// Stand-in for the Unity engine: AudioSource. Nothing is heard: a source plays its clip from Play until Stop or
// the clip's end (looping if asked), its time advancing with real time at its pitch; one-shots play beside it.
// It keeps the mixing settings that the code sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

    public class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> s_Enabled = new List<AudioSource>();

        float m_Volume = 1f;
        float m_Pitch = 1f;
        float m_SpatialBlend;
        float m_PanStereo;
        float m_DopplerLevel = 1f;
        int m_Priority = 128;
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] float m_Time;
        [NonSerialized] List<float> m_OneShots = new List<float>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public float panStereo { get => m_PanStereo; set => m_PanStereo = Mathf.Clamp(value, -1f, 1f); }
        public float dopplerLevel { get => m_DopplerLevel; set => m_DopplerLevel = Mathf.Clamp(value, 0f, 5f); }
        public int priority { get => m_Priority; set => m_Priority = Mathf.Clamp(value, 0, 256); }

        public bool isPlaying => !m_Paused && (m_Playing || m_OneShots.Count > 0);

        // The play position in seconds, within the clip.
        public float time
        {
            get => m_Time;
            set => m_Time = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length);
        }

        public int timeSamples
        {
            get => (int)(m_Time * AudioClip.Frequency);
            set => time = (float)value / AudioClip.Frequency;
        }

        // Plays the clip; a source already playing starts over.
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            if (m_Playing) m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_OneShots.Add(clip.length);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShots.Clear();
        }

        public void Pause() => m_Paused = true;
        public void UnPause() => m_Paused = false;

        internal override bool Ticks => true;

        // Audio runs on real time: Time.timeScale doesn't slow it.
        internal override void EngineUpdate()
        {
            if (m_Paused || !isActiveAndEnabled) return;
            float step = Time.unscaledDeltaTime * Mathf.Abs(m_Pitch);
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
                if ((m_OneShots[i] -= step) <= 0f) m_OneShots.RemoveAt(i);
            if (!m_Playing) return;
            if (clip == null) { Stop(); return; }
            m_Time += step;
            if (m_Time < clip.length) return;
            if (loop && clip.length > 0f) m_Time %= clip.length;
            else Stop();
        }

        // A source plays on awake each time it is enabled, and stops when disabled.
        internal override void OnEngineEnabledChanged(bool enabled)
        {
            s_Enabled.Remove(this);
            if (enabled)
            {
                s_Enabled.Add(this);
                if (playOnAwake) Play();
            }
            else Stop();
        }

        internal override void OnEngineDestroy() => s_Enabled.Remove(this);
    }
}
