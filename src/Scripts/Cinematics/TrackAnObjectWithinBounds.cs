/*
 * Every LateUpdate, including in the editor, moves this object to the point of Bounds nearest
 * Target, so it follows the target but never leaves the box. Axes whose TrackByAxis flag is off
 * keep their current value. If all three flags are off, every axis follows. With Smoothing on, the
 * object covers half the remaining gap each frame instead of jumping.
 */
using LazyMagic;
using UnityEngine;

/// <summary>
/// Used for cinematic tracking sequences; A camera helper, similar to Cinemachine
/// </summary>
[ExecuteInEditMode]
public class TrackAnObjectWithinBounds : MonoBehaviour
{
    #region Fields
    [SerializeField] Transform Target;
    [SerializeField] Transform BoundsCenter;
    [SerializeField] Bounds Bounds;
    [Tooltip("Specifies if this camera should follow the target on the cardinal X axis")]
    [SerializeField] bool TrackByAxisX;
    [Tooltip("Specifies if this camera should follow the target on the cardinal Y axis")]
    [SerializeField] bool TrackByAxisY;
    [Tooltip("Specifies if this camera should follow the target on the cardinal Z axis")]
    [SerializeField] bool TrackByAxisZ;
    [Tooltip("Specifies if to use smoothing for the targeting")]
    [SerializeField] bool Smoothing;

    [Tooltip("Specifies if we should simulate this object in the editor")]
    [SerializeField] bool doSimulate;
    #endregion

    #region Unity Callbacks
    private void LateUpdate()
    {
        Track();
    }

    private void UpdateBoundCenter()
    {
        Bounds.center = BoundsCenter.position;
    }

    //Draw the debug line
    private void OnDrawGizmos()
    {
        if (!BoundsCenter && Bounds.size != Vector3.zero)
            return;
        //Check cameraBound
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(Bounds.center, Bounds.size);
    }

    #endregion

    private void Track()
    {
        // Bounds.ClosestPoint returns the target's own position when it is inside the box, and the
        // nearest point on the box otherwise.
        var closestPointWithinCamBounds = Bounds.ClosestPoint(Target.position);

        //check if system is conforming to targeting
        if (TrackByAxisX || TrackByAxisY || TrackByAxisZ)
        {
            if (!TrackByAxisX)
                closestPointWithinCamBounds.x = transform.position.x;
            if (!TrackByAxisY)
                closestPointWithinCamBounds.y = transform.position.y;
            if (!TrackByAxisZ)
                closestPointWithinCamBounds.z = transform.position.z;
        }

        // A lerp of 0.5 halves the gap each frame whatever the frame rate, so a gap of 8 units
        // becomes 4, then 2, then 1.
        if (Smoothing)
            transform.position = Vector3.Lerp(transform.position, closestPointWithinCamBounds, 0.5f);
        else
            transform.position = closestPointWithinCamBounds;
    }
}
