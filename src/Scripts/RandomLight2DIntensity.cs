/*
 * Sets a 2D light's intensity to a value drawn from m_intensityRange each time Randomize is
 * called.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class RandomLight2DIntensity : MonoBehaviour
{
	[SerializeField]
	private Light2D lightReference;

	[SerializeField]
	private FloatRange m_intensityRange;

	// Start is called before the first frame update
	protected void Start()
    {
        if (!lightReference)
        {
			// Falls back to a Light2D on this object; if there is none, Randomize does nothing.
			lightReference = this.GetComponent<Light2D>();
        }
    }

    public void Randomize()
    {
        if (!lightReference)
        {
			return;
        }

		lightReference.intensity = m_intensityRange.Random();
	}
}
