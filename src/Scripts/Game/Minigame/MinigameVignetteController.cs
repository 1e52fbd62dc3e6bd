/*
 * Pulses a URP Vignette on the assigned Volume while breath is held. OnEnable takes the profile's
 * intensity as the base and base plus VIGNETTE_OFFSET as the lowest peak, then subscribes to hold
 * and release. Each hold starts a loop of breath-in, pause, breath-out and pause, and a longer
 * HoldTime shortens the phases and raises the peak. Release lets the current cycle finish.
 * ForceStopBreathingVignette stops at once and blocks pulses until the next enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class MinigameVignetteController : MonoBehaviour
{
    #region Constants
    public const float BREATH_IN_AND_OUT_DURATION = 1f;
    public const float LOWEST_BREATH_IN_AND_OUT_DURATION = 0.4f;
    public const float MAX_VIGNETTE_INTENSITY = 0.7f;
    public const float VIGNETTE_OFFSET = 0.1f;
    public const float PAUSE_DURATION = 0.3f, LOWEST_PAUSE_DURATION = 0.1f;
    #endregion

    #region Serialized Fields
    [SerializeField] private Volume volume;
    #endregion

    #region Private Fields
    private Vignette vignette;
    /// <summary>
    /// upperBaseIntensity is the floor for each cycle's peak, so even a zero hold gives a visible
    /// pulse.
    /// </summary>
    private float baseIntensity, upperBaseIntensity;
    private bool isSimulating;
    private IEnumerator coroutine;
    private bool disabled;
    #endregion

    #region Custom Methods
    private void OnEnable()
    {
        if (volume != null)
        {
            // TryGet leaves vignette null if the profile has no Vignette override. In that case
            // the base intensities are not captured and the loop condition fails at once.
            volume.profile.TryGet(out vignette);
        }

        if (vignette != null)
        {
            baseIntensity = vignette.intensity.value;
            upperBaseIntensity = baseIntensity + VIGNETTE_OFFSET;
        }

        disabled = isSimulating = false;

        BreathingSystem.OnHoldBreath.AddListener(StartBreathingVignette);
        BreathingSystem.OnReleaseBreath.AddListener(StopBreathingVignette);
    }

    private void OnDisable()
    {
        BreathingSystem.OnHoldBreath.RemoveListener(StartBreathingVignette);
        BreathingSystem.OnReleaseBreath.RemoveListener(StopBreathingVignette);

        this.StopAllCoroutines();
    }

    private void StartBreathingVignette()
    {
        if (!isSimulating && !disabled)
        {
            // Release only clears the flag, so an earlier loop may still be mid-cycle. It is
            // stopped here, and the intensity is reset to base before the new loop starts.
            if (coroutine != null)
                this.StopAllCoroutines();

            vignette.intensity.Override(baseIntensity);
            isSimulating = true;
            coroutine = SimulateBreathingVignette();
            StartCoroutine(coroutine);
        }
    }

    private void StopBreathingVignette()
    {
        isSimulating = false;
    }

    private IEnumerator SimulateBreathingVignette()
    {
        float duration = 0;
        float intensity = 0;

        while (isSimulating && vignette != null && !disabled)
        {
            duration = Mathf.Lerp(LOWEST_BREATH_IN_AND_OUT_DURATION, BREATH_IN_AND_OUT_DURATION, 1 - (SingletonMB<BreathingSystem>.Instance.HoldTime / 5.5f));
            intensity = Mathf.Lerp(baseIntensity, MAX_VIGNETTE_INTENSITY, SingletonMB<BreathingSystem>.Instance.HoldTime / 5.5f);
            // Worked example with base 0.3 and HoldTime 2.75, so t is 0.5: the breath-in lasts
            // lerp(0.4, 1, 0.5) = 0.7 s and the peak is lerp(0.3, 0.7, 0.5) = 0.5. At HoldTime 0
            // the peak would be 0.3, and it is raised to the 0.4 floor.
            intensity = intensity < upperBaseIntensity ? upperBaseIntensity : intensity;

            yield return StartCoroutine(BreathIn(duration, intensity));

            // The pause shrinks from PAUSE_DURATION with no hold toward VIGNETTE_OFFSET at a long
            // hold. At t 0.5 that is 0.2 s.
            duration = Mathf.Lerp(VIGNETTE_OFFSET, PAUSE_DURATION, 1 - (SingletonMB<BreathingSystem>.Instance.HoldTime / 5.5f));
            yield return new WaitForSeconds(duration);

            // The breath-out duration runs from PAUSE_DURATION at no hold to
            // LOWEST_BREATH_IN_AND_OUT_DURATION at a long hold. At t 0.5 it is 0.35 s.
            duration = Mathf.Lerp(LOWEST_BREATH_IN_AND_OUT_DURATION, PAUSE_DURATION, 1 - (SingletonMB<BreathingSystem>.Instance.HoldTime / 5.5f));
            yield return StartCoroutine(BreathOut(duration, intensity));

            duration = Mathf.Lerp(VIGNETTE_OFFSET, PAUSE_DURATION, 1 - (SingletonMB<BreathingSystem>.Instance.HoldTime / 5.5f));
            yield return new WaitForSeconds(duration);
        }
    }

    private IEnumerator BreathIn(float duration, float maxIntensity)
    {
        float counter = 0;
        // On the last frame counter passes duration. Lerp clamps t, so the intensity lands exactly
        // on the peak.
        while (counter <= duration)
        {
            counter += Time.deltaTime;
            vignette.intensity.Override(Mathf.Lerp(baseIntensity, maxIntensity, counter / duration));
            yield return null;
        }
    }

    private IEnumerator BreathOut(float duration, float maxIntensity)
    {
        // Counts down from duration. The final frame takes counter to 0 or below, which clamps the
        // intensity back to base.
        float counter = duration;
        while (counter > 0)
        {
            counter -= Time.deltaTime;
            vignette.intensity.Override(Mathf.Lerp(baseIntensity, maxIntensity, counter / duration));
            yield return null;
        }
    }

    public void ForceStopBreathingVignette()
    {
        this.StopAllCoroutines();
        vignette.intensity.Override(baseIntensity);
        // disabled stays true until OnEnable clears it, so hold events do nothing until then.
        disabled = true;
    }
    #endregion
}
