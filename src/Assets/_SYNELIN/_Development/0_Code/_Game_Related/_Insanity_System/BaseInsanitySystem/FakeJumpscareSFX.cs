/*
 * Every time the object is enabled, plays the assigned AudioSource through the SFX mixer group
 * from AudioMixerReferenceScript, so re-enabling it replays the sound.
 */
using UnityEngine;

public class FakeJumpscareSFX : MonoBehaviour
{
    [SerializeField] private AudioSource _audioSource;
    private void SetRefs()
    {
        _audioSource = GetComponentInChildren<AudioSource>();
    }

    private void OnEnable()
    {
        _audioSource.outputAudioMixerGroup = SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup;
        _audioSource.Play();
    }

}
