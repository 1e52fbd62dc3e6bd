/*
 * Watches the thrown ball each frame and declares the throw lost, raising OnExpired, when the ball
 * has sat still too long, has rolled too long without a result, or has left playZone. A throw
 * event starts the watch; a target hit or gutter event marks the turn resolved, so the watch ends
 * without firing.
 */
using System;
using System.Collections;
using UnityEngine;

public class LostBallRecall : MonoBehaviour
{
    [SerializeField] private Bounds playZone;
    [SerializeField] private GameObject Ball;

    [SerializeField] private float motionlessSecondsThreshold = 2f;
    [SerializeField] private float scorelessSecondsThreshold = 4.5f;

    /// <summary>
    /// Inspector-visible counters, reset at the start of every watch.
    /// </summary>
    [SerializeField] private float currentSecondsMotionless;
    [SerializeField] private float currentSecondsRolled;

    [SerializeField] private float zeroDistanceThreshold = 0.01f;
    [SerializeField] private Vector3 oldBallPosition;
    [SerializeField] private Vector3 currentBallPosition;

    [SerializeField] private bool isTurnResolved;

    public static Action OnExpired;

    private void Awake()
    {
        SkeeballShooter.OnThrow += ListenBallThrown;
        SkeeballTarget.OnHit += ListenBallGoal;
        SkeeballGutter.OnGutter += ListenGutter;
    }

    private void OnDestroy()
    {
        SkeeballShooter.OnThrow -= ListenBallThrown;
        SkeeballTarget.OnHit -= ListenBallGoal;
        SkeeballGutter.OnGutter -= ListenGutter;
    }

    private void ListenBallThrown()
    {
        isTurnResolved = false;
        StartCoroutine(ObserveBall());
    }

    private void ListenBallGoal(Vector3 p, int s)
    {
        isTurnResolved = true;
    }

    private void ListenGutter(int s)
    {
        isTurnResolved = true;
    }

    private IEnumerator ObserveBall()
    {
        currentSecondsMotionless = 0;
        currentSecondsRolled = 0;

        currentBallPosition = Ball.transform.position;

        while (!isTurnResolved)
        {
            // A hit or gutter arriving during the frame wait ends the watch before any further
            // check.
            yield return null;

            if (isTurnResolved) yield break;

            oldBallPosition = currentBallPosition;
            currentBallPosition = Ball.transform.position;

            var distance = Vector3.SqrMagnitude(oldBallPosition - currentBallPosition);

            // Compared squared to avoid a square root: with the default 0.01 threshold, a
            // per-frame move below 0.0001 squared units counts as still.
            if (distance < zeroDistanceThreshold * zeroDistanceThreshold)
            {
                currentSecondsMotionless += Time.deltaTime;
            }
            else
            {
                // Any movement restarts the stillness timer, so the ball must stay still for
                // motionlessSecondsThreshold in a row, 2 seconds by default.
                currentSecondsMotionless = 0;
            }

            currentSecondsRolled += Time.deltaTime;

            var inZone = playZone.Contains(Ball.transform.position);

            if (currentSecondsMotionless >= motionlessSecondsThreshold ||
                currentSecondsRolled >= scorelessSecondsThreshold ||
                !inZone)
            {
                // Marking the turn resolved stops the loop, so OnExpired is raised once for this
                // throw.
                isTurnResolved = true;
                OnExpired?.Invoke();
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(playZone.center, playZone.extents * 2);
    }
}
