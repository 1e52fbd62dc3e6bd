/*
 * Singleton asset of capture and detection thresholds: radii for the V1 group and distances for
 * the V2 group, each with perfect and acceptable levels.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Heart Data Singleton", menuName = "Scriptable Object Singleton/Heart Data")]
public class HeartDataScriptableObject : SingletonSO<HeartDataScriptableObject>
{
	public float V1_PerfectCaptureRadius = 60.0f;
	public float V1_AcceptableCaptureRadius = 80.0f;
	public float V1_DetectionRadius = 120.0f;

	public float V2_PerfectCaptureDistance = 3.0f;
    public float V2_AcceptableCaptureDistance = 7.0f;
}
