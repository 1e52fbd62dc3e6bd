/*
 * Sweeps this object's local Z rotation back and forth with LeanTween between the two ends of
 * AimRange, and turns that rotation into an aiming direction on directionTransform. Oscillate
 * starts the endless sweep; Choose stops it and returns the direction at that moment, while
 * getCurrentAngle reads the direction without stopping anything.
 */
using System.Collections;
using UnityEngine;

public class SkeeballAimer : MonoBehaviour
{
    [SerializeField] private float OscillateSeconds = 1.5f;
    [SerializeField] private FloatRange AimRange = new FloatRange(-45, 45);
    [SerializeField] private LeanTweenType Ease;

    [SerializeField] private bool isDirectionRight;

    [SerializeField] private Transform directionTransform;

    public Vector3 Choose()
    {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);

        UpdateDirection();
        return directionTransform.forward;
    }

    public Vector3 getCurrentAngle()
    {
        UpdateDirection();
        return directionTransform.forward;
    }

    /// <summary>
    /// The aimer's Z tilt becomes the yaw of directionTransform, negated, and its Y becomes the
    /// roll; directionTransform.forward is then the shot direction.
    /// </summary>
    public void UpdateDirection()
    {
        directionTransform.rotation = Quaternion.Euler(transform.eulerAngles.x,
                transform.eulerAngles.z * -1F,
                transform.eulerAngles.y);
    }

    public void Oscillate() => StartCoroutine(RepeatOscillation());

    private IEnumerator RepeatOscillation()
    {
        // Starts at the end opposite the first tween target: with the default range of -45..45 the
        // Z angle is set to 45, then tweened to -45.
        transform.localEulerAngles = new Vector3(0, 0, AimRange.Min * -1);

        isDirectionRight = true;

        var Sequence = OscillateRight;

        while (true)
        {
            // Waits for the running tween on this object to finish; reading OscillateLeft or
            // OscillateRight below starts the next tween, so Min and Max alternate until Choose
            // cancels.
            yield return new WaitUntil(() => !LeanTween.isTweening(gameObject));

            if (isDirectionRight) Sequence = OscillateLeft;
            else Sequence = OscillateRight;

            isDirectionRight = !isDirectionRight;
        }
    }

    private LTDescr OscillateRight => LeanTween.rotateZ(gameObject, AimRange.Min, OscillateSeconds).setEase(Ease);
    private LTDescr OscillateLeft => LeanTween.rotateZ(gameObject, AimRange.Max, OscillateSeconds).setEase(Ease);
}
