/*
 * On each footstep call, plays the singleton's override clip at this object's position and can
 * also raise noise.
 */
using UnityEngine;

public class DynamicFootstepTransmitter : MonoBehaviour
{
	public void DoFootstepFX()
	{
		DynamicFootstepFX instance = SingletonMB<DynamicFootstepFX>.Instance;
		if (instance != null && instance.HasSFX)
		{
			DirectionalAudioSystem.SpawnAudio(base.transform.position, instance.overrideSFX);
			if (instance.DoCreateNoise)
			{
				// Noise is the factor times 100, so the default 0.1 adds 10.
				SingletonMB<NoiseSystem>.Instance?.AddNoise(instance.NoiseValueFactor * 100f);
			}
		}
	}
}
