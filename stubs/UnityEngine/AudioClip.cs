// Stand-in for the Unity engine: AudioClip. No sound is loaded: a clip is a name and a length in seconds,
// the imported asset's data, which the host sets.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Samples per second of every clip here.
        internal const int Frequency = 44100;

        /// <summary>
        /// Settable here; read-only in Unity.
        /// </summary>
        public float length { get; set; }
    }
}
