/*
 * Rotates Object to the Euler angles in EulerAngleTarget over a fixed duration with
 * LeanTween.rotate. It starts on enable unless tweenOnCall is set, or through TweenRotation or the
 * delayed TweenPosition. onTweenStart fires first and onTweenEnd fires when the tween completes.
 * The latest tween is kept so that StopTween can cancel it.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoRotationTween : MonoBehaviour
{
    [SerializeField] bool tweenOnCall = false;
    [SerializeField] float speed = 1f;
    [SerializeField] float duration = 1f;
    [SerializeField] float durationInstant = .05f;
    [SerializeField] LeanTweenType moveType = LeanTweenType.linear;

    [Header("Object to tween")]
    [SerializeField] GameObject Object;

    [Header("Destinations")]
    [SerializeField] Vector3 EulerAngleTarget;

    [Header("Event on Tweens")]
    [SerializeField] UnityEvent onTweenStart;
    [SerializeField] UnityEvent onTweenEnd;

    LTDescr activeTween;

    bool IsNotLinear => moveType != LeanTweenType.linear;
    public float Duration => duration;

    private void OnEnable()
    {
        if (!tweenOnCall)
        {
            TweenRotation();
        }
    }


    /// <summary>
    /// Call tweens with delay
    /// </summary>
    public void TweenPosition(float delay)
    {
        // Despite its name, this delays TweenRotation.
        this.InvokeDelayed(delay, () => TweenRotation());
    }

    /// <summary>
    /// Call tweens
    /// </summary>
    public void TweenRotation()
    {
        // The fix is written back to the field, so later calls see linear as well.
        if (moveType == LeanTweenType.notUsed)
            moveType = LeanTweenType.linear;

        onTweenStart?.Invoke();
        activeTween = LeanTween.rotate(Object, EulerAngleTarget, duration)
            .setEase(moveType).setOnComplete((object distance) =>
            {
                onTweenEnd?.Invoke();
            }
            );
    }

    /// <summary>
    /// With no tween started, the null reference throws and the exception is swallowed, so the call
    /// does nothing.
    /// </summary>
    public void StopTween()
    {
        try
        {
            LeanTween.cancel(activeTween.id);
        }
        catch { }
    }

    /// <summary>
    /// Only tweens started after this call use the new duration.
    /// </summary>
    public void SetDuration(float duration)
    {
        this.duration = duration;
    }

    /// <summary>
    /// Only the next call to TweenRotation uses the new target.
    /// </summary>
    public void SetRotation(Vector3 rot)
    {
        EulerAngleTarget = rot;
    }
}
