/*
 * Shakes the object's local position and rotation around offset using Perlin noise, scaled by
 * intensity squared. Intensity can decay each frame, and SetIntensity can ramp it up over
 * duration.
 */
using EasyUnityInternals;
using UnityEngine;

public class ShakeScript : MonoBehaviour
{
    [SerializeField] private Vector3 maximumTranslationShake = Vector3.one * 0.5f;

    [SerializeField] private Vector3 maximumAngularShake = Vector3.one * 2f;

    public float frequency = 25f;

    public float intensity = 1f;

    public float radius = 1f;

    public float decay;

    public bool unscaled;

    public bool animateAlways;

    public float duration;

    private float time;

    /// <summary>
    /// Random per instance, so separate shakers do not move in step; axes use seed+0 to seed+5 so
    /// that each one differs.
    /// </summary>
    private float seed;

    public Vector3 offset;

    public void SetByDuration(float duration)
    {
        this.duration = duration;
    }

    public void DontSetByDuration()
    {
        duration = 0f;
    }

    public void SetDecay(float decay)
    {
        this.decay = decay;
    }

    private void Awake()
    {
        seed = Random.value;
    }

    public void SetIntensity(float val)
    {
        if(duration > 0f)
        {
            // Adds deltaTime/duration to intensity each frame until it reaches val, then sets it
            // exactly. With duration 2, going from 0 to 1 takes about two seconds.
            EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() => val <= (intensity += Time.deltaTime * (1f / duration))), delegate
            {
                intensity = val;
            });
            return;
        }
        intensity = val;
    }

    protected virtual void Update()
    {
        if(animateAlways)
        {
            // animateAlways picks the time used for the noise, while unscaled picks the time used
            // for decay.
            time = Time.unscaledTime;
        }
        else
        {
            time = Time.time;
        }
        if(intensity > 0f)
        {
            // Squaring softens low values: intensity 0.5 gives 0.25.
            float num = Mathf.Pow(intensity, 2f);
            // Noise is mapped from 0..1 to -1..1 and translation is halved, so at intensity 1 the
            // x offset stays within ±0.25.
            base.transform.localPosition = offset + new Vector3(maximumTranslationShake.x * (Mathf.PerlinNoise(seed, time * frequency) * 2f - 1f), maximumTranslationShake.y * (Mathf.PerlinNoise(seed + 1f, time * frequency) * 2f - 1f), maximumTranslationShake.z * (Mathf.PerlinNoise(seed + 2f, time * frequency) * 2f - 1f)) * 0.5f * num;
            base.transform.localRotation = Quaternion.Euler(new Vector3(maximumAngularShake.x * (Mathf.PerlinNoise(seed + 3f, time * frequency) * 2f - 1f), maximumAngularShake.y * (Mathf.PerlinNoise(seed + 4f, time * frequency) * 2f - 1f), maximumAngularShake.z * (Mathf.PerlinNoise(seed + 5f, time * frequency) * 2f - 1f)) * num);
        }
        else
        {
            // Snaps back to the rest pose once intensity is zero.
            base.transform.localPosition = offset;
            base.transform.localRotation = Quaternion.identity;
        }
        if(decay > 0f)
        {
            // Clamped at zero; a decay of 2 takes intensity 1 to rest in 0.5 s.
            intensity = Mathf.Max(0f, intensity - decay * (unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
        }
    }

    private void OnDrawGizmos()
    {
    }
}
