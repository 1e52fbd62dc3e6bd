using Unity.VisualScripting;
using UnityEngine;

/// <summary>
/// Adds at most one low-pass filter to the playing source and keeps the reference. Later calls do
/// nothing while it is held.
/// </summary>
public class AddLowPassFilter : MonoBehaviour
{
    [SerializeField] MixedAudioPlayer mixedAudioPlayer; //<= mixed audio player
    [Tooltip("The LOWER, the more MUFFLED the sfx sounds. The HIGHER, the more NORMAL the sfx sounds")]
    [Range(10, 220000)] public float muffleIntensity; //<= value to be set immediately
    AudioLowPassFilter muffle; //<= the filter
    public AudioLowPassFilter MuffleFilter => muffle;

    //the function called by unityevent
    public void MuffleSound()
        {
            //if player is actually playing the sound 
            if (mixedAudioPlayer.mixedAudio.PlayingSource != null)
                //add filter to that sound
                if (muffle == null)
                {
                    // If no source is playing, nothing is added and a later call tries again.
                    muffle = mixedAudioPlayer.mixedAudio.PlayingSource.AddComponent<AudioLowPassFilter>();
                    muffle.cutoffFrequency = muffleIntensity;
                }
                else return;
        }
}
