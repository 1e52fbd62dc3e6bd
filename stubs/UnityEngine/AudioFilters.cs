// Stand-in for the Unity engine: the audio filters AudioLowPassFilter and AudioReverbFilter, and
// AudioListener. Nothing is heard; they keep their settings.
namespace UnityEngine
{
    /// <summary>
    /// Only three of Unity's presets, keeping Unity's numbers.
    /// </summary>
    public enum AudioReverbPreset { Off = 0, StoneCorridor = 14, User = 27 }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class AudioReverbFilter : Behaviour
    {
        public AudioReverbPreset reverbPreset { get; set; } = AudioReverbPreset.User;
    }

    public class AudioListener : Behaviour
    {
    }
}
