// The game's own type: sways the camera around its rest position in a figure eight, A wide and B high, at SwaySpeed.
using UnityEngine;

public class CameraSway : MonoBehaviour
{
    public float SwaySpeed = 1f;
    public float A = 0.01f;
    public float B = 0.005f;

    private Vector3 restPosition;
    private float phase;

    private void OnEnable()
    {
        restPosition = transform.localPosition;
        phase = 0f;
    }

    private void OnDisable()
    {
        transform.localPosition = restPosition;
    }

    private void LateUpdate()
    {
        phase += SwaySpeed * Time.deltaTime;
        transform.localPosition = restPosition + new Vector3(A * Mathf.Sin(phase), B * Mathf.Sin(2f * phase), 0f);
    }

    // Puts the camera back at rest and stops swaying.
    public void StopImmediately()
    {
        transform.localPosition = restPosition;
        enabled = false;
    }
}
