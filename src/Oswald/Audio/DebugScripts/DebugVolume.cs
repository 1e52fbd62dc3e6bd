/*
 * Reads the master and SFX exposed parameters from the main audio mixer in decibels and returns
 * them as linear values through VolumeConversion.
 */
using UnityEngine;

public class DebugVolume : MonoBehaviour
{
    private void Start()
    {
        // Destroys the whole GameObject on its first frame, so the component and its getters last
        // only until Start runs.
        Destroy(this.gameObject);
    }

    public float MasterVolume
    {
        get
        {
            float val = 0.0f;
            SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.GetFloat("MasterVolume", out val);

            return VolumeConversion.DecibelToLinear(val);
        }
    }

    public float MusicVolume
    {
        get
        {
            float val = 0.0f;
            SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.GetFloat("MasterVolume", out val);

            return VolumeConversion.DecibelToLinear(val);
        }
    }

    public float SFXVolume
    {
        get
        {
            float val = 0.0f;
            SingletonSO<AudioMixerReferenceScript>.Instance.GetMainMixer.GetFloat("SFXVolume", out val);

            return VolumeConversion.DecibelToLinear(val);
        }
    }
}
