/*
 * Flickers a 2D light by setting a new random intensity from intensityRange every frame; the
 * default range is 1 to 1.2.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;


public class LightIntensityRandom : MonoBehaviour
{
    [SerializeField] private Light2D light2D;
    [SerializeField] private FloatRange intensityRange = new FloatRange(1f, 1.2f);

    void Update()
	{
		light2D.intensity = intensityRange.Random();
	}
}
