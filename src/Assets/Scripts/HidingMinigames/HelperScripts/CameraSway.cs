// The game's slow camera sway: this object drifts about its resting place along a figure of eight,
// A wide and B high, going round at SwaySpeed (radians a second).
using UnityEngine;

public class CameraSway : MonoBehaviour
{
    public float SwaySpeed = 1f;
    public float A = 0.05f;
    public float B = 0.025f;

    Vector3 restPosition;
    float phase;

    void OnEnable()
    {
        restPosition = transform.localPosition;
        phase = 0f;
    }

    void LateUpdate()
    {
        phase += SwaySpeed * Time.deltaTime;
        transform.localPosition = restPosition + new Vector3(A * Mathf.Sin(phase), B * Mathf.Sin(2f * phase), 0f);
    }

    // Back to rest at once, and still.
    public void StopImmediately()
    {
        transform.localPosition = restPosition;
        phase = 0f;
        enabled = false;
    }

    void OnDisable() => transform.localPosition = restPosition;
}
