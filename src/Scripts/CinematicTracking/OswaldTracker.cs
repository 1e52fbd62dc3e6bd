/*
 * Moves a Control transform every LateUpdate so the camera follows Target, or the AdventurePC
 * position when no Target is set. Following is limited by per-axis flags, rounded to the pixel
 * grid and clamped between limit transforms. Target positions are shifted by Control minus Delta,
 * so that Delta, rather than Control, lands on the target. The snap methods run a coroutine that
 * sets IsSnapping, which makes LateUpdate skip following until the snap ends. Starting a new snap
 * stops the one already running.
 */
using LazyMagic.LazyClasses;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Used for cinematic tracking sequences; A camera helper, similar to Cinemachine
/// </summary>
public class OswaldTracker : MonoBehaviour
{
    /// <summary>
    /// There are 100 pixels per world unit; RoundToNearestPixel uses this to snap positions to the
    /// pixel grid.
    /// </summary>
    private const float pixelToUnits = 100f;

    public const float SNAP_DURATION = 0.4f;

    #region .::nested types::.
    [Serializable]
    public struct VectorFollowProperty
    {
        [SerializeField] private Transform lowerLimit;
        [SerializeField] private Transform upperLimit;

        /// <summary>
        /// When the screen's aspect ratio, rounded to two places, is not 1.78, both X limits move
        /// outward by -0.98*ratio+1.78, rounded to two places. A 4:3 screen gives ratio 1.333 and
        /// widens each side by 0.47. A 16:10 screen widens each side by 0.21. Ratios above about
        /// 1.82 give a negative value, which narrows the range instead.
        /// </summary>
        public float GetXClampedValue(float val)
        {
            //The screen wideth and height should be used to direcly define the camera contraint values
            float width = Screen.width;
            float height = Screen.height;

            float ratio = width/height;
            if((float)Math.Round(ratio,2) != 1.78f) {
                var newlLimitValue = (float)Math.Round((-0.98f * ratio + 1.78f), 2);
                return Mathf.Clamp(val, lowerLimit.position.x - newlLimitValue, upperLimit.position.x + newlLimitValue);
            }
            else return Mathf.Clamp(val, lowerLimit.position.x, upperLimit.position.x);
        }

        /// <summary>
        /// Y and Z are clamped straight between the limits, with no screen adjustment.
        /// </summary>
        public float GetYClampedValue(float val)
        {
            return Mathf.Clamp(val, lowerLimit.position.y, upperLimit.position.y);
        }

        public float GetZClampedValue(float val)
        {
            return Mathf.Clamp(val, lowerLimit.position.z, upperLimit.position.z);
        }
    }
    #endregion

    #region Fields
    [Tooltip("Transform to control the position of the camera from")]
    [SerializeField] Transform Delta;
    [Tooltip("Transform to seam between Delta transform and this camera")]
    [SerializeField] Transform Target;
    [Tooltip("Transform to control the location of this camera")]
    [SerializeField] Transform Control;
    /// <summary>
    /// This is a speed in units per second passed to MoveTowards while following in LateUpdate. A
    /// value of 0 makes Control jump straight to the target.
    /// </summary>
    [SerializeField] 
    [Range(0f, 100f)] 
    private float m_smooth = .5f;
    /// <summary>
    /// This speed is used by SnapTo(Transform) and SnapToAndSetTarget. It is higher than Smooth by
    /// default, so snaps close the distance faster.
    /// </summary>
    [SerializeField] 
    [Range(0f, 100f)] 
    private float m_smoothSnap = 10.0f;
    [Tooltip("Specifies if this camera should follow the target on the X axis")]
    [SerializeField] bool FollowX;
    [Tooltip("Specifies if this camera should follow the target on the Y axis")]
    [SerializeField] bool FollowY;
    [Tooltip("Specifies if this camera should follow the target on the Z axis")]
    [SerializeField] bool FollowZ;
    [SerializeField] VectorFollowProperty FollowProperty;
    [SerializeField] VectorFollowProperty HeightProperty;

    [SerializeField] private float LerpDuration = 0.25f;

    Coroutine SnappingCoroutine;

    /// <summary>
    /// This stays true while a snap coroutine runs. LateUpdate returns early during that time, so
    /// only the snap moves Control.
    /// </summary>
    public bool IsSnapping = false; 
    #endregion

    /// <summary>
    /// Returns the camera's control transform object
    /// </summary>
    public Transform GetControl { get => Control; }
    public VectorFollowProperty GetFollowProperty { get => FollowProperty; }
    public VectorFollowProperty GetHeightProperty { get => HeightProperty; }

    /// <summary>
    /// Gets or sets the value denoting the camera's motion smoothness
    /// </summary>
    public float Smooth
    {
        get => m_smooth;
        set { m_smooth = value; }
    }

    public float SmoothSnap
    {
        get => m_smoothSnap;
        set { m_smoothSnap = value; }
    }

    public Vector3 DeltaPosition
    {
        get => Delta.position;
    }

    #region Unity Callbacks
    // Camera needs to work AFTER everything else in the scene - hence the LateUpdate
    private void LateUpdate()
    {
        //Do not let the control position/rotation change, to conserve Snap behavior 

        if (IsSnapping) return;
        if (Control == null) return;
        // The fallback needs AdventurePC; when it and Target are both missing there is nothing to
        // follow.
        if (AdventurePC.Instance == null && Target == null)
            return;

        //Target to move to, falls back to Oswald's position when no target is set
        var finalTarget = Target ? Target.position : AdventurePC.Instance.Position;

        //Always return if the monitor selector is active
        if (MonitorSelection.Instance) return;

        //Move to position
        MoveToPosition(finalTarget, Smooth, out _);
    }
    #endregion

    #region Methods

    public void SnapTo(Transform target) => SnapTo(target, SmoothSnap);
    public void SnapTo(Transform target, float smooth)
    {
        // The previous snap is stopped first so two coroutines never move Control at once.
        // IsSnapping stays true across the handover.
        if (IsSnapping)
            StopCoroutine(SnappingCoroutine);

        IsSnapping = true;
        SnappingCoroutine = StartCoroutine(SnapCoroutine());
        IEnumerator SnapCoroutine()
        {
            bool reached;
            do
            {
                // target.position is read every frame, so a target that is moving is chased until
                // MoveToPosition reports it reached.
                MoveToPosition(target.position, smooth, out reached); 
                yield return null;
            }
            while (!reached);

            IsSnapping = false;
        }
    }

    public void SnapTo(Vector3 target, float duration)
    {
        if (IsSnapping)
            StopCoroutine(SnappingCoroutine);

        IsSnapping = true;
        SnappingCoroutine = StartCoroutine(SnapCoroutine());

        IEnumerator SnapCoroutine()
        {
            // Unlike the other snaps, this one is timed and ignores the Follow flags. Each frame
            // it lerps X and Z from the current Control position toward the target by
            // elapsedSeconds / maxSeconds, leaving Y alone. It stops when the timer expires.
            var timer = new Timer(duration);
            var newPosition = Control.position;

            // The offset is applied once, before the loop, so moving Delta later does not change
            // the destination.
            target += Delta ? Control.position - Delta.position : Vector3.zero;

            while (!timer.isExpired)
            {
                timer.Run();
                newPosition.x = Mathf.Lerp(Control.position.x, target.x, timer.elapsedSeconds / timer.maxSeconds);
                newPosition.z = Mathf.Lerp(Control.position.z, target.z, timer.elapsedSeconds / timer.maxSeconds);

                newPosition.x = FollowProperty.GetXClampedValue(RoundToNearestPixel(newPosition.x));
                newPosition.z = HeightProperty.GetZClampedValue(RoundToNearestPixel(newPosition.z));
                Control.position = newPosition;

                yield return null;
            }

            IsSnapping = false;
        }
    }

    public void SnapToAndSetTarget(Transform target)
    {
        if (IsSnapping)
            StopCoroutine(SnappingCoroutine);
            
        IsSnapping = true;
        SnappingCoroutine = StartCoroutine(SnapCoroutine());

        IEnumerator SnapCoroutine()
        {
            // Target is set before moving, so once the snap ends LateUpdate keeps following the
            // same transform.
            SetTarget(target);
            bool reached;
            do
            {
                MoveToPosition(target.position, SmoothSnap, out reached);
                
                yield return null;
            }
            while(!reached);
            
            IsSnapping = false;
        }
    }


    public void SetTargetNone()
    {
        Target = null;
    }

    /// <summary>
    /// Sets the camera's target transform object to follow
    /// </summary>
    /// <param name="target">The new target to follow</param>
    public void SetTarget(Transform target)
    {
        Target = target;
    }
    public void TrySetTargetOswald()
    {
        if (GameManager.Instance)
            SetTarget(GameManager.Instance.Oswald.transform);
    }
    public void TrySetSnapOswald()
    {
        if (GameManager.Instance)
            SnapTo(GameManager.Instance.Oswald.transform);
    }
    public void TrySetSnapAndTargetOswald()
    {
        if (GameManager.Instance)
            SnapToAndSetTarget(GameManager.Instance.Oswald.transform);
    }

    /// <summary>
    /// Moves Control so that Delta ends up offset by delta from where it is now. When Delta is
    /// unset, nothing moves and reached stays false.
    /// </summary>
    public void MoveByDelta(Vector3 delta, float smooth, out bool reached)
    {
        reached = false;
        if (Delta == null)
            return;
        
        MoveToPosition(Delta.position + delta, smooth, out reached);
    }

    /// <summary>
    /// Smooths the camera's movement to the specified target position
    /// </summary>
    /// <param name="target">The target position</param>
    /// <param name="smooth">The speed of the camera's motion</param>
    private void MoveToPosition(Vector3 target, float smooth, out bool reached)
    {
        // Adding Control minus Delta turns a target for Delta into one for Control. For example,
        // Control at (0,5,-10), Delta at the origin and target (3,0,0) give (3,5,-10).
        target += Delta ? Control.position - Delta.position : Vector3.zero;

        // Axes that are not followed keep Control's current value. Followed X and Z are rounded to
        // the pixel grid and then clamped, while Y is neither rounded nor clamped.
        if (FollowX)
            target.x = FollowProperty.GetXClampedValue(RoundToNearestPixel(target.x));
        else
            target.x = Control.position.x;

        if (!FollowY)
            target.y = Control.position.y;

        if (FollowZ)
            target.z = HeightProperty.GetZClampedValue(RoundToNearestPixel(target.z));
        else
            target.z = Control.position.z;

        if (FollowX || FollowY || FollowZ )
        {
            if (smooth > 0)
                Control.position = Vector3.MoveTowards(Control.position, target, Time.deltaTime * smooth);
            else
                Control.position = target;
            
            // A squared distance under 0.0001 means Control is within 0.01 units of the target; it
            // is then placed exactly on the target.
            reached = Vector3.SqrMagnitude(target - Control.position) < .0001f;

            //If within range, snap
            if (reached && smooth > 0)
            {
                Control.position = target;
                return;
            }
        }
        else
        {
            // With no axis followed nothing moves and reached is true at once, so a snap in this
            // state ends after a single frame.
            reached = true;
            return;
        }
    }

    /// <summary>
    /// Rounds the incoming unit value to the nearest pixel-perfect unit
    /// </summary>
    /// <param name="unityUnits">Unit value deltermine from the Unity physics system</param>
    /// <returns>Returns a pixel free unit</returns>
    public float RoundToNearestPixel(float unityUnits)
    {
        // For example, 1.2345 units becomes 123.45 pixels, rounds to 123, and comes back as 1.23
        // units.
        float valueInPixels = unityUnits * pixelToUnits;
        valueInPixels = Mathf.Round(valueInPixels);
        float roundedValue = valueInPixels * (1 / pixelToUnits);

        return roundedValue;
    } 
    #endregion
}
