/*
 * Drives the noise meter's look from the gauge's fill amount each frame. Shake strength and color
 * follow a curved value, and the icon animator plays one of five states chosen by 0.2-wide bands.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoiseGaugeScript : MonoBehaviour
{
    public Image gauge;
    public ShakeRectTransform shake;
    public ImageColorLerp coloring;
    public Animator iconShake;

    private void Update()
    {
        float newValue = easeInCirc(gauge.fillAmount);

        shake.intensity = (newValue * 0.5f);
        gauge.color = coloring.Lerp(newValue);

        // The bands don't overlap, so exactly one state plays per frame: 0.5 plays NoiseLevel_2
        // and 0.1 plays Default.
        if (gauge.fillAmount >= 0.2f && gauge.fillAmount < 0.4f)
        {
            iconShake.Play("NoiseLevel_1");
        }

        if (gauge.fillAmount >= 0.4f && gauge.fillAmount < 0.6f)
        {
            iconShake.Play("NoiseLevel_2");
        }

        if (gauge.fillAmount >= 0.6f && gauge.fillAmount < 0.8f)
        {
            iconShake.Play("NoiseLevel_3");
        }

        if (gauge.fillAmount >= 0.8f)
        {
            iconShake.Play("NoiseLevel_4");
        }

        if (gauge.fillAmount < 0.2f)
        {
            iconShake.Play("Default");
        }
    }

    float easeInCirc(float x)
    {
        // Raises x to the fifth power, so low fills barely register: 0.5 gives 0.03125, and 0.8
        // gives about 0.33, which halves to a shake intensity near 0.16.
        return x * x * x * x * x;
    }
}
