/*
 * Each frame disables the post-process volume while specificObject is active and enables it
 * otherwise, and schedules the animator to take the same inverse state after delayTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class GlitchDisabler : MonoBehaviour
{
    public GameObject specificObject;
    public Volume volumeComponent;
    public Animator animatorComponent;
    public float delayTime = 2.5f;

    private IEnumerator ToggleAnimator(bool enable)
    {
        yield return new WaitForSeconds(delayTime);

        if (animatorComponent != null)
        {
            animatorComponent.enabled = enable;
        }
    }

    /// <summary>
    /// A new coroutine starts every frame, so toggles pile up and each one applies, delayTime
    /// later, the state it saw when it began.
    /// </summary>
    private void Update()
    {
        if (specificObject != null)
        {
            if (volumeComponent != null) volumeComponent.enabled = !specificObject.activeSelf;
            if (animatorComponent != null)
            {
                StartCoroutine(ToggleAnimator(!specificObject.activeSelf));
            }
        }
        else Debug.LogWarning("No object?");
    }
}
