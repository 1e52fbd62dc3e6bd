// RenveDor.SoundSystems (the maker's own library): FauxVO, the babble that stands for a voice while a dialogue
// text types out: each Play sounds one random syllable clip, Stop cuts it.
using UnityEngine;

namespace RenveDor.SoundSystems
{
    public class FauxVO : MonoBehaviour
    {
        [SerializeField] AudioSource source;
        [SerializeField] AudioClip[] syllables;

        // The scene's FauxVO, if it has one.
        public static FauxVO FindInScene() => FindObjectOfType<FauxVO>();

        public void Play()
        {
            if (source == null || syllables == null || syllables.Length == 0) return;
            source.clip = syllables[Random.Range(0, syllables.Length)];
            source.Play();
        }

        public void Stop()
        {
            if (source != null) source.Stop();
        }
    }
}
