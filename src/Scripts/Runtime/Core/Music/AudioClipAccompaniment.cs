using UnityEngine;

/// <summary>
/// This classes blanket sets what to look for when another audio player has a particular tag.
/// </summary>
[RequireComponent(typeof(MixedAudioPlayer))]
public class AudioClipAccompaniment : MonoBehaviour
{
    /// <summary>
    /// The keyname to choose to respond to.
    /// </summary>
    public string triggerTag;

    /// <summary>
    /// The chance of this to play.
    /// </summary>
    public float triggerChance = 0.2f;
}
