/*
 * Each frame, copies the target's world position, world rotation and local scale onto this object,
 * each by its own flag, and does nothing while no target is set.
 */
using UnityEngine;

public class TrackTarget3D : MonoBehaviour
{
    private bool HasNoTarget => Target == null;

    // We should track these
    public bool TrackPosition;
    public bool TrackRotation;
    public bool TrackScale;
    // We need a reference to track
    public Transform Target;

    /// <summary>
    /// Setters let UnityEvents toggle each tracked channel.
    /// </summary>
    public void SetTrackPosition(bool flag)
    {
        TrackPosition = flag;
    }

    public void SetTrackRotation(bool flag)
    {
        TrackRotation = flag;
    }

    public void SetTrackScale(bool flag)
    {
        TrackScale = flag;
    }

    private void Update()
    {
        if(HasNoTarget)
        {
            return;
        }
        if(TrackPosition)
        {
            transform.position = Target.position;
        }
        if (TrackRotation)
        {
            transform.rotation = Target.rotation;
        }
        if (TrackScale)
        {
            // Copies local scale, not world scale, so a scaled parent on either side gives
            // different sizes.
            transform.localScale = Target.localScale;
        }
    }
}
