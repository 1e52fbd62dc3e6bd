/*
 * Routes the manager's currently playing music source to targetGroup; does nothing if no manager
 * or playing source is found.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManagerDecibelMutator : MonoBehaviour
{
    public AudioMixerGroup targetGroup;

    public void SetCurrentPlayingMusicGroup()
    {
        if (AudioManager.Instance && AudioManager.Instance.TryGetAudioSourceFromPlaying(out var src))
            src.outputAudioMixerGroup = targetGroup;
    }
}
