/*
 * Controls a 2D eye light's intensity, position and rotation. Fades tween the intensity with
 * LeanTween.value through updateLight. Each entry in Configurations holds a local position, angle
 * and intensity. The index-based methods apply a configuration instantly, without changing
 * intensity, or with an intensity fade and a position tween. TargetIntensity is overwritten by
 * each configuration, so later fades aim at the last configuration chosen.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

//Settable positions + Tween Functions
public class EyeLightManager : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private float TargetIntensity = 40f;

    [SerializeField]
    private LeanTweenType ActivationEasing = LeanTweenType.linear;

    [SerializeField]
    private LeanTweenType DeactivationEasing = LeanTweenType.linear;

    [SerializeField]
    private float activationSeconds = .5f;

    [SerializeField]
    private float deactivationSeconds = .5f;

    [System.Serializable]
    private struct Configuration
    {
        public string name;
        public Vector3 localPosition;
        public float Angle;
        public float Intensity;
    }

    [SerializeField]
    private Configuration[] Configurations;

    [SerializeField]
    private Light2D Light;

    public void Reset()
    {
        Light.intensity = 0f;
    }

    public void FadeInLight()
    {
        // The fade starts from the current intensity, so interrupting a fade-out continues from
        // whatever level it had reached.
        LeanTween.value(
            Light.gameObject,
            updateLight,
            Light.intensity, 
            TargetIntensity, 
            activationSeconds).setEase(ActivationEasing);
    }

    public void FadeOutLight()
    {
        LeanTween.value(
            Light.gameObject, 
            updateLight,
            Light.intensity,
            0f,
            deactivationSeconds).setEase(DeactivationEasing);
    }

    private void updateLight(float f)
    {
        Light.intensity = f;
    }

    public void TestConfiguration(int index)
    {
        // Applies the configuration instantly, including its intensity. SetPosition does the same
        // but leaves the current intensity unchanged.
        TargetIntensity = Configurations[index].Intensity;
        updateLight(TargetIntensity);
        Light.transform.localPosition = Configurations[index].localPosition;
        Light.transform.eulerAngles = new Vector3(0f, 0f, Configurations[index].Angle);
    }

    public void SetPosition(int index)
    {
        TargetIntensity = Configurations[index].Intensity;
        Light.transform.localPosition = Configurations[index].localPosition;
        Light.transform.eulerAngles = new Vector3(0f, 0f, Configurations[index].Angle);
    }

    public void Interpolate(int index)
    {
        TargetIntensity = Configurations[index].Intensity;
        // The intensity fade and the position tween both run for activationSeconds, while the
        // rotation below snaps immediately.
        FadeInLight();

        LeanTween.moveLocal(
            Light.gameObject,
            Configurations[index].localPosition,
            activationSeconds);

        Light.transform.eulerAngles = new Vector3(0f, 0f, Configurations[index].Angle);
    }

    public void SetRotation(float Angle)
    {
        // This sets local rotation, whereas the configuration methods set world rotation through
        // eulerAngles.
        Light.transform.localEulerAngles = new Vector3(0f, 0f, Angle);
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.matrix = transform.worldToLocalMatrix;
        foreach (var config in Configurations)
        {
            Gizmos.DrawSphere(config.localPosition, 0.1f);
        }
    }
}
