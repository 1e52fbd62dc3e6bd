/*
 * Holds tunable door-shake settings in one ScriptableObject asset, created from the editor's asset
 * menu and reached through its singleton base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DoorShakeSO", menuName = "Door Shake Settings")]
public class InteractableDoorShakeSO : SingletonSO<InteractableDoorShakeSO>
{
    public float maxShakeTime = 2f;
    public float shakeAmplitude = 0.01f;
    public float shakeFrequency = 80f;
    public float shakeDuration = 0.5f;
    public float shakeInterval = 0.5f;
    public float distanceToShake = 2f;
}
