/*
 * Drives a PlayableDirector's playback speed from how far the player stands from Min, relative to
 * the Min–Max span. Start sets the root playable to speed 0. While the player exists, each Update
 * maps the distance ratio through EaseIn and SmoothStep into SpeedRange and writes it back, except
 * when DontDropSpeed is set and the new speed would be lower.
 */
using UnityEngine;
using UnityEngine.Playables;

public class DirectorSpeedByOswaldDistance : MonoBehaviour
{
    [SerializeField] private FloatRange SpeedRange = new FloatRange(0.3f, 1.0f);

    [SerializeField] private PlayableDirector playableDirector;
    private Transform Player => AdventurePC.Instance?.transform;

    [SerializeField] private Transform Min;
    [SerializeField] private Transform Max;

    [SerializeField] private bool DontDropSpeed;

    [Range(1.0f, 5.0f)]
    public float EaseInCurve;

    private float DesiredSpeed;
    private float CurrentSpeed;

    private float TotalDistance => Vector3.Distance(Min.position, Max.position);
    /// <summary>
    /// This is a straight-line distance from Min, not projected onto the Min–Max line.
    /// </summary>
    private float CurrentDistance => Vector3.Distance(Min.position, Player.position);

    private void Start()
    {
        if (this.playableDirector != null)
        {
            this.playableDirector.playableGraph.GetRootPlayable(0).SetSpeed(0.0);
        }
    }

    private void Update()
    {
        if (this.Player == null)
            return;

        if (this.playableDirector != null)
        {
            // Example: with EaseInCurve 2 and the player halfway, EaseIn gives 0.25 and SmoothStep
            // gives 0.156, so the speed is 0.3 + 0.7 × 0.156 ≈ 0.41. SmoothStep clamps its input,
            // so ratios past 1 give SpeedRange.Max.
            this.DesiredSpeed = Mathf.SmoothStep(SpeedRange.Min, SpeedRange.Max, EaseIn(this.CurrentDistance / this.TotalDistance));
            this.CurrentSpeed = (float) this.playableDirector.playableGraph.GetRootPlayable(0).GetSpeed();


            // if DontDropSpeed
            if (this.DontDropSpeed && this.DesiredSpeed < this.CurrentSpeed)
                return;

            this.CurrentSpeed = this.DesiredSpeed;
            this.playableDirector.playableGraph.GetRootPlayable(0).SetSpeed(this.CurrentSpeed);
        }
    }

    private float EaseIn(float t)
    {
        return Mathf.Pow(t, EaseInCurve);
    }
}
