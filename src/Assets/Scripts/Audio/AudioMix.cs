// The game's mix preset of a sound: volume, pitch and, for sounds in the world, a linear rolloff range; shared as an asset.
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/Audio Mix")]
public class AudioMix : ScriptableObject
{
    [Range(0f, 1f)] public float Volume = 1f;
    [Range(-3f, 3f)] public float Pitch = 1f;
    public bool LinearRolloff;
    public float minRolloffRange = 1f;
    public float maxRolloffRange = 500f;
}
