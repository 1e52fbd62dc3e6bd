/*
 * Moves the Object GameObject with LeanTween. The destination is this object's own position when
 * DestAsSelf is set, otherwise DestAsObj if it is assigned, otherwise DestAsPos. The tween runs in
 * world or local space according to isGlobal. It starts on enable unless tweenOnCall is set, or
 * when TweenPosition is called, optionally after a delay. Its duration is either the fixed
 * duration or distance divided by speed. onTweenStart fires before the tween and onTweenEnd when
 * it completes.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoPositionTween : MonoBehaviour
{
    /// <summary>
    /// When false, the tween starts again every time the component is enabled.
    /// </summary>
    [SerializeField] bool tweenOnCall = false;
    /// <summary>
    /// Used only when useSpeedDuration is set, as the divisor of the distance, so it must be
    /// positive for a finite duration.
    /// </summary>
    [SerializeField] float speed = 1f;
    [SerializeField] float duration = 1f;
    /// <summary>
    /// In speed mode, a distance below this skips the tween and fires only onTweenEnd.
    /// </summary>
    [SerializeField] float closestDistance = .02f;
    [SerializeField] float durationInstant = .05f;
    /// <summary>
    /// Chooses move and world positions when true, or moveLocal and local positions when false.
    /// </summary>
    [SerializeField] bool isGlobal = true;
    [SerializeField] bool useSpeedDuration = false;
    /// <summary>
    /// Affects only the distance measurement. The tween itself still moves to the destination's
    /// full position, z included.
    /// </summary>
    [SerializeField] bool ignoreZ = false;
    [SerializeField] bool dontPlayStartOnClosest = false;
    [SerializeField] LeanTweenType moveType = LeanTweenType.linear;

    [Header("Object to tween")]
    [SerializeField] GameObject Object;

    [Header("Destinations")]
    [SerializeField] bool DestAsSelf = false;
    /// <summary>
    /// When assigned, this replaces DestAsPos as the destination.
    /// </summary>
    [SerializeField] Transform DestAsObj;
    [SerializeField] Vector3 DestAsPos;

    [Header("Event on Tweens")]
    [SerializeField] UnityEvent onTweenStart;
    [SerializeField] UnityEvent onTweenEnd;

    /// <summary>
    /// Only the most recently started tween is kept, so StopTween can cancel only that one.
    /// </summary>
    LTDescr activeTween;

    bool IsNotLinear => moveType != LeanTweenType.linear;
    public float Duration => duration;

    private void OnEnable()
    {
        if (!tweenOnCall)
        {
            TweenPosition();
        }
    }


    /// <summary>
    /// Call tweens with delay
    /// </summary>
    public void TweenPosition(float delay)
    {
        // Calls the parameterless overload after the given delay through InvokeDelayed.
        this.InvokeDelayed(delay, () => TweenPosition());
    }


    /// <summary>
    /// Returns a copy with z cleared, so (3,4,10) becomes (3,4,0) and distances are measured in the
    /// XY plane.
    /// </summary>
    public Vector3 zeroZ(Vector3 v)
    {
        Vector3 temp = v;
        temp.z = 0;
        return temp;
    }
    /// <summary>
    /// Call tweens
    /// </summary>
    public void TweenPosition()
    {
        // The fix is written back to the field, so it lasts for later calls.
        if (moveType == LeanTweenType.notUsed)
            moveType = LeanTweenType.linear;

        // Stays the fixed duration unless speed mode replaces it below.
        float finalDur = duration;

        if (useSpeedDuration)
        {
            //the distance
            float dist = 0;

            //Get distance
            if (isGlobal)
            {
                if (ignoreZ)
                {
                    // Example: Object at (0,0,5) and destination at (3,4,-2) give a distance of 5
                    // with z ignored.
                    dist = Vector3.Distance(zeroZ(Object.transform.position), DestAsObj ? zeroZ(DestAsObj.position) : zeroZ(DestAsPos));
                }
                else
                {
                    dist = Vector3.Distance(Object.transform.position, DestAsObj ? DestAsObj.position : DestAsPos);

                }
            }
            else
            {
                if (ignoreZ)
                {
                    dist = Vector3.Distance(zeroZ(Object.transform.localPosition), DestAsObj ? zeroZ(DestAsObj.localPosition) : zeroZ(DestAsPos));
                }
                else
                {
                    // In local mode, each localPosition is relative to its own parent, so the
                    // distance means something only when both share a parent.
                    dist = Vector3.Distance(Object.transform.localPosition, DestAsObj ? DestAsObj.localPosition : DestAsPos);

                }
            }

            // Overrides the distance computed above with a world-space one, to match the
            // world-space move used for DestAsSelf.
            if (DestAsSelf)
                dist = ignoreZ ? Vector3.Distance(zeroZ(Object.transform.position), zeroZ(transform.position)) : Vector3.Distance(Object.transform.position, transform.position);

            // On this early return onTweenStart does not fire, no tween is created and activeTween
            // keeps its old value.
            if (dist < closestDistance)
            {
                onTweenEnd?.Invoke();
                return;
            }
            onTweenStart?.Invoke();
            // Example: a distance of 6 at speed 2 gives a 3-second tween.
            finalDur = dist / speed;
            if (DestAsSelf)
            {
                activeTween = LeanTween.move(Object, transform.position, finalDur)
                    .setEase(moveType)
                    .setOnComplete(() =>
                    {
                        onTweenEnd?.Invoke();
                    }
                    );
                return;
            }
            if (isGlobal)
            {
                activeTween = LeanTween.move(Object, DestAsObj ? DestAsObj.position : DestAsPos, finalDur)

                    .setEase(moveType)
                    .setOnComplete(() =>
                    {
                        onTweenEnd?.Invoke();
                    }
                    )
                    ;
                return;
            }
            activeTween = LeanTween.moveLocal(Object, DestAsObj ? DestAsObj.localPosition : DestAsPos, finalDur)
                .setEase(moveType)
                .setOnComplete(() =>
                {
                    onTweenEnd?.Invoke();
                }
                );
            return;
        }

        // In fixed-duration mode there is no closeness check, so the start event and a full-length
        // tween happen even when the object is already at the destination.
        onTweenStart?.Invoke();

        if (DestAsSelf)
        {

            activeTween = LeanTween.move(Object, transform.position, finalDur)
                .setEase(moveType)
                .setOnComplete(() =>
                {
                    onTweenEnd?.Invoke();
                }
                );
            return;
        }

        if (isGlobal)
        {
            activeTween = LeanTween.move(Object, DestAsObj ? DestAsObj.position : DestAsPos, finalDur)
                .setEase(moveType)
                .setOnComplete(() =>
                {
                    onTweenEnd?.Invoke();
                }
                );
            return;
        }

        // DestAsObj.localPosition or DestAsPos is applied as Object's own local position.
        activeTween = LeanTween.moveLocal(Object, DestAsObj ? DestAsObj.localPosition : DestAsPos, finalDur)
            .setEase(moveType)
            .setOnComplete(() =>
            {
                onTweenEnd?.Invoke();
            }
            );

    }

    /// <summary>
    /// If no tween has been started, activeTween is null and the resulting exception is swallowed,
    /// so the call does nothing.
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
    /// Affects only tweens started later in fixed-duration mode, not a tween already running.
    /// </summary>
    public void SetDuration(float duration)
    {
        this.duration = duration;
    }

    /// <summary>
    /// Read as world or local according to isGlobal, and ignored while DestAsSelf is set or
    /// DestAsObj is assigned.
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        DestAsPos = pos;
    }

    public void SetDestinationObject(Transform dest) => DestAsObj = dest;
    /// <summary>
    /// Copies Object's current position into DestAsPos in the space isGlobal selects. Without an
    /// Object it does nothing.
    /// </summary>
    public void SetPositionToObject()
    {
        if(Object)
            DestAsPos = isGlobal? Object.transform.position : Object.transform.localPosition;
    }


    /// <summary>
    /// Converts DestAsPos from world space into Object's own local space and switches to local
    /// mode. Calling it when already local does nothing.
    /// </summary>
    void PositionToLocal()
    {
        if (isGlobal && Object)
        {
            isGlobal = false;
            DestAsPos = Object.transform.InverseTransformPoint(DestAsPos);
        }
    }
    /// <summary>
    /// The reverse of PositionToLocal: converts DestAsPos from Object's local space to world space
    /// and switches to world mode.
    /// </summary>
    void PositionToGlobal()
    {
        if (!isGlobal && Object)
        {
            isGlobal = true;
            DestAsPos = Object.transform.TransformPoint(DestAsPos);
        }
    }
    /// <summary>
    /// Moves DestAsObj onto DestAsPos in the current space.
    /// </summary>
    void SetDestObjToDestination()
    {
        if (DestAsObj)
        {
            if (isGlobal)
            {
                DestAsObj.position = DestAsPos;
            }
            else
            {
                DestAsObj.localPosition = DestAsPos;
            }
        }
    }
    /// <summary>
    /// Copies DestAsObj's position into DestAsPos in the current space.
    /// </summary>
    void SetDestToDestObjPosition()
    {
        if (DestAsObj)
        {

            DestAsPos = isGlobal ? DestAsObj.position : DestAsObj.localPosition;
        }
    }
}
