/*
 * Each frame, once the mixed audio player has a playing source, adds one reverb filter set to the
 * Stone Corridor preset to that source.
 */
using Unity.VisualScripting;
using UnityEngine;

public class AddReverbFilter : MonoBehaviour
{
    [SerializeField] MixedAudioPlayer mixedAudioPlayer;
    [Tooltip("Currently using the Stone Corridor reverb preset.")]
    AudioReverbFilter reverb;

    private void Update() {
        if (mixedAudioPlayer.mixedAudio.PlayingSource != null)
            if (reverb == null)
            {
                reverb = mixedAudioPlayer.mixedAudio.PlayingSource.AddComponent<AudioReverbFilter>();
                reverb.reverbPreset = AudioReverbPreset.StoneCorridor;
            }
            else return;
    }

}
