/*
 * Pans the room tracker's control transform sideways around the player's hiding spot, within a
 * fixed range. Once a LocationManager with a visible room exists, it takes that room's tracker and
 * takes it again on each room load, restarting the pan coroutine each time. AllowPanCamera starts
 * panning, and PanCamera sets the direction the coroutine reads every frame. DisablePanCamera
 * clears the flag, so the coroutine exits its loop and clears its own handle.
 */
using System.Collections;
using UnityEngine;
using static EasyUnityInternals.EasySingleton;

public class OswaldHidingCameraController : MonoBehaviour
{
    /// <summary>
    /// Largest distance along x, in world units, that the pan target may sit from the hiding spot.
    /// </summary>
    public const float HIDING_CAMERA_MOVEMENT_THRESHOLD = 1.2f;
    public const float HIDING_CAMERA_MOVEMENT_SPEED = 2f;
    OswaldTracker tracker;
    Vector2 direction;
    Coroutine cameraPan;
    bool isPanning;

    private void OnEnable()
    {
        GetInstance.InvokeDelayed(new WaitUntil(() => SingletonMB<LocationManager>.Instance != null && SingletonMB<LocationManager>.Instance.VisibleRoom != null), () =>
        {
            InitializeTracker();
            SingletonMB<LocationManager>.Instance.OnRoomLoaded += InitializeTracker;
        });
    }

    private void OnDisable()
    {
        if (SingletonMB<LocationManager>.Instance != null)
            SingletonMB<LocationManager>.Instance.OnRoomLoaded -= InitializeTracker;

        DisablePanCamera();
        StopAllCoroutines();
    }

    private void InitializeTracker()
    {
        if (SingletonMB<LocationManager>.Instance != null && SingletonMB<LocationManager>.Instance.VisibleRoom != null)
        {
            tracker = SingletonMB<LocationManager>.Instance.VisibleRoom.Tracker;
            ResetHiddenCamera();
        }
    }

    public void AllowPanCamera()
    {
        // Requires tracker to have been set by InitializeTracker. With no control transform there
        // is nothing to pan.
        if (tracker.GetControl == null)
            return;

        isPanning = true;

        // Only one pan coroutine runs at a time. If one is already running, setting isPanning is
        // enough for it to keep reading direction.
        if (cameraPan == null)
            cameraPan = StartCoroutine(ProcessPanCamera());
    }

    public void PanCamera(Vector2 dir)
    {
        direction = dir;
    }

    public void DisablePanCamera()
    {
        isPanning = false;
        direction = Vector2.zero;
    }

    IEnumerator ProcessPanCamera()
    {
        Oswald oswald = SingletonMB<GameManager>.Instance?.Oswald;
        // Waits until the player has a hiding spot. The starting target and the spot position are
        // then fixed for the whole pan.
        yield return new WaitUntil(() => oswald.HidingSpot != null);
        Vector3 target = tracker.GetControl.position;
        Vector3 hidingSpot = oswald.HidingSpot.transform.position;

        while (isPanning)
        {
            if (direction.x != 0)
            {
                target.x += direction.x * HIDING_CAMERA_MOVEMENT_SPEED;

                // Example: with the spot at x 10 and direction.x 1, a target moved to 11.4 is 1.4
                // away, which is more than 1.2, so it snaps to 10 + 1.2 = 11.2. With direction.x
                // 0.5 it would snap to 10.6 instead.
                if (Mathf.Abs(hidingSpot.x - target.x) > HIDING_CAMERA_MOVEMENT_THRESHOLD)
                    target.x = hidingSpot.x + (HIDING_CAMERA_MOVEMENT_THRESHOLD * direction.x);

                target.x = tracker.GetFollowProperty.GetXClampedValue(tracker.RoundToNearestPixel(target.x));

                // Lerping by 2 × deltaTime closes a fraction of the remaining gap each frame,
                // which eases the camera toward the pixel-rounded, clamped target.
                tracker.GetControl.position = Vector3.Lerp(tracker.GetControl.position, target, HIDING_CAMERA_MOVEMENT_SPEED * Time.deltaTime);
            }

            yield return null;
        }

        cameraPan = null;
    }

    public void ResetHiddenCamera()
    {
        isPanning = false;
        direction = Vector2.zero;

        if (cameraPan != null)
        {
            StopCoroutine(cameraPan);
            cameraPan = null;
        }

        // Unlike AllowPanCamera, this restarts panning without checking GetControl.
        isPanning = true;
        cameraPan = StartCoroutine(ProcessPanCamera());
    }

    public void TrySetSnapAndTargetOswald()
    {
        DisablePanCamera();
        tracker.TrySetSnapAndTargetOswald();
    }
}
