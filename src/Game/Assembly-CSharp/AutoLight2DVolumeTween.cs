/*
 * On each enable, moves the assigned Light2D's intensity toward Intensity frame by frame, firing
 * OnTweenStart first and OnTweenEnd once the value is reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;

public class AutoLight2DVolumeTween : MonoBehaviour
{
    [SerializeField]
    private Light2D Light;
    [SerializeField]
    private float Intensity = 1f;

    [SerializeField]
    private float Duration = 1f;

    [SerializeField]
    private UnityEvent OnTweenStart;
    
    [SerializeField]
    private UnityEvent OnTweenEnd;

    protected void OnEnable()
    {
        StartCoroutine(DoTween());
    }

    private IEnumerator DoTween()
    {
        OnTweenStart?.Invoke();
        while (Light.intensity != Intensity)
        {
            // The step is 1/Duration units per second, not the whole gap per Duration. From 0 to 3
            // with Duration 1 takes 3 seconds. MoveTowards stops exactly on the target.
            Light.intensity = Mathf.MoveTowards(Light.intensity, Intensity, Time.deltaTime / Duration);
            yield return null;
        }

        OnTweenEnd?.Invoke();
    }
}
