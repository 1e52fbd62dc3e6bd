// The game's own type: the text box's "voice", a babble sound that plays while letters appear.
using UnityEngine;

public class FauxVO : MonoBehaviour
{
    [SerializeField] private AudioSource source;
    [SerializeField] private Vector2 pitchRange = new Vector2(0.95f, 1.05f);

    public static FauxVO FindInScene() => FindObjectOfType<FauxVO>();

    public void Play()
    {
        if (source == null || source.isPlaying)
            return;

        source.pitch = Random.Range(pitchRange.x, pitchRange.y);
        source.Play();
    }

    public void Stop()
    {
        if (source != null)
            source.Stop();
    }
}
