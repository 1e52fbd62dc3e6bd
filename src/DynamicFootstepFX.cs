/*
 * Singleton that holds an optional override footstep clip and noise settings, which
 * DynamicFootstepTransmitter reads on each step. Clearing the clip turns footstep playback off.
 */
using UnityEngine;

public class DynamicFootstepFX : SingletonMB<DynamicFootstepFX>
{
	public AudioClip overrideSFX;

	public float NoiseValueFactor = 0.1f;

	public bool DoCreateNoise;

    public bool HasSFX => overrideSFX != null;

    public void SetToCreateNoise(bool flag)
	{
		DoCreateNoise = flag;
	}


	public void SetOverrideSFX(AudioClip clip)
	{
		overrideSFX = clip;
	}

	public void ClearOverride()
	{
		SetOverrideSFX(null);
	}

	
}
