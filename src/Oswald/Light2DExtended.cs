/*
 * Gives events a setter for a Light2D's intensity that does nothing when no light is assigned.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class Light2DExtended : MonoBehaviour
{
    [SerializeField]
    private Light2D targetLight;

    public void SetIntensity(float val)
    {
        if (targetLight)
        {
            targetLight.intensity = val;
        }
    }
}
