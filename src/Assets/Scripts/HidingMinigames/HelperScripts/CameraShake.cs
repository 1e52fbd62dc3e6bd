// The game's screen shake: Shake moves the camera (this object's by default) about its resting place by up to the magnitude,
// the offset changing at the given frequency and fading out over the shake's duration.
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField] float duration = 0.5f;
    [SerializeField] float defaultFrequency = 25f;

    Transform target;
    Vector3 restPosition;
    float magnitude;
    float frequency;
    float remaining;
    float sinceOffset;

    bool IsShaking => remaining > 0f;

    // The camera to shake.
    public void Setup(Camera camera)
    {
        StopShaking();
        target = camera ? camera.transform : null;
    }

    public void Shake(float shakeMagnitude) => Shake(shakeMagnitude, defaultFrequency);

    public void Shake(float shakeMagnitude, float shakeFrequency)
    {
        Transform shaken = Target;
        if (!shaken) return;
        if (!IsShaking) restPosition = shaken.localPosition;
        magnitude = Mathf.Max(shakeMagnitude, 0f);
        frequency = Mathf.Max(shakeFrequency, 0.01f);
        remaining = duration;
        sinceOffset = float.MaxValue;
    }

    Transform Target => target ? target : transform;

    void LateUpdate()
    {
        if (!IsShaking) return;
        remaining -= Time.deltaTime;
        if (remaining <= 0f)
        {
            StopShaking();
            return;
        }
        sinceOffset += Time.deltaTime;
        if (sinceOffset < 1f / frequency) return;
        sinceOffset = 0f;
        Vector2 offset = Random.insideUnitCircle * magnitude * (remaining / duration);
        Target.localPosition = restPosition + (Vector3)offset;
    }

    void StopShaking()
    {
        if (IsShaking && Target) Target.localPosition = restPosition;
        remaining = 0f;
    }

    void OnDisable() => StopShaking();
}
