// Stand-in for the Unity engine: AudioSettings and AudioConfiguration. Resetting the audio system with a new
// configuration keeps it and, as in Unity, stops every source.
namespace UnityEngine
{
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2 }

    /// <summary>
    /// Only speakerMode here; Unity's configuration has more fields.
    /// </summary>
    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
    }

    public static class AudioSettings
    {
        static AudioConfiguration s_Configuration = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo };

        public static AudioConfiguration GetConfiguration() => s_Configuration;

        public static bool Reset(AudioConfiguration config)
        {
            s_Configuration = config;
            foreach (var source in AudioSource.s_Enabled.ToArray()) source.Stop();
            return true;
        }
    }
}
