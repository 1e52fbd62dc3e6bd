/*
 * At Start, sets the sibling MixedAudioPlayer's mixerTarget to the manager's sfxMix, or null when
 * no manager exists.
 */
using UnityEngine;

public class AudioOutputMixerHandler : MonoBehaviour
{
    private MixedAudioPlayer player;

    private void Start()
    {
        player = GetComponent<MixedAudioPlayer>();

        setMixer();
    }

    private void setMixer()
    {
        if (player != null)
        {
            player.mixerTarget = AudioManager.Instance != null ? AudioManager.Instance.sfxMix : null;
        }
    }
}
