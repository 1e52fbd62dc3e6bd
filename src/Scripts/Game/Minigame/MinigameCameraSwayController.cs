/*
 * Ties a CameraSway component to breath holding. Enable resets the sway to minimum speed and
 * intensities and subscribes to the hold and release events. A hold starts one coroutine that
 * raises sway speed from HoldTime every frame. Release clears the flag, so that loop exits and the
 * sway speed eases back to its minimum.
 */
using System.Collections;
using UnityEngine;

public class MinigameCameraSwayController : MonoBehaviour
{
    #region Constants
    private const float MIN_CAM_SWAY_SPEED = 0.3f;
    private const float MAX_CAM_SWAY_SPEED = 3f;
    private const float MIN_Y_CAM_SWAY_INTENSITY = 0.005f;
    private const float MIN_X_CAM_SWAY_INTENSITY = 0.01f;
    private const float SUPRESS_CAM_SWAY_EASE_IN_DURATION = 0.4f;
    #endregion

    #region Hidden Fields
    private bool isIntensifying;
    #endregion

    #region Serialized Fields
    [SerializeField] private CameraSway camSway;
    #endregion

    #region Custom Methods
    private void OnEnable()
    {
        isIntensifying = false;
        camSway.SwaySpeed = MIN_CAM_SWAY_SPEED;
        camSway.A = MIN_X_CAM_SWAY_INTENSITY;
        camSway.B = MIN_Y_CAM_SWAY_INTENSITY;

        BreathingSystem.OnHoldBreath.AddListener(IntensifyCameraSway);
        BreathingSystem.OnReleaseBreath.AddListener(LessenCameraSway);
    }

    private void OnDisable()
    {
        BreathingSystem.OnHoldBreath.RemoveListener(IntensifyCameraSway);
        BreathingSystem.OnReleaseBreath.RemoveListener(LessenCameraSway);

        this.StopAllCoroutines();
    }

    private void IntensifyCameraSway()
    {
        // The flag stops repeated hold events from stacking extra coroutines.
        if (!isIntensifying)
        {
            isIntensifying = true;
            StartCoroutine(UpdateCameraSwayValues());
        }
    }

    private void LessenCameraSway()
    {
        // Clearing the flag is what ends the loop in UpdateCameraSwayValues. That coroutine then
        // runs the ease-down itself.
        isIntensifying = false;
        StopCoroutine(UpdateCameraSwayValues());
    }

    private IEnumerator UpdateCameraSwayValues()
    {
        while (isIntensifying)
        {
            // Mathf.Lerp clamps t to the range 0 to 1. For example, HoldTime 2.75 gives t 0.5 and
            // a speed of 0.3 + 0.5 × 2.7 = 1.65.
            camSway.SwaySpeed = Mathf.Lerp(MIN_CAM_SWAY_SPEED, MAX_CAM_SWAY_SPEED, SingletonMB<BreathingSystem>.Instance.HoldTime / 5.5f);
            yield return null;
        }

        yield return SupressCameraSway();
    }

    private IEnumerator SupressCameraSway()
    {
        float counter = 0,
            currentSpeed = camSway.SwaySpeed;

        // This reads as "while counter is below the duration". Counter climbs by deltaTime and is
        // capped, so t falls from 1 to 0. For example, a captured speed of 3 at counter 0.2 gives
        // t 0.5 and a speed of 1.65, ending at 0.3.
        while (counter >= SUPRESS_CAM_SWAY_EASE_IN_DURATION == false)
        {
            counter = counter > SUPRESS_CAM_SWAY_EASE_IN_DURATION ? SUPRESS_CAM_SWAY_EASE_IN_DURATION : counter + Time.deltaTime;
            float t = 1 - (counter / SUPRESS_CAM_SWAY_EASE_IN_DURATION);
            camSway.SwaySpeed = Mathf.Lerp(MIN_CAM_SWAY_SPEED, currentSpeed, t);
            yield return null;
        }
    }
    #endregion
}
