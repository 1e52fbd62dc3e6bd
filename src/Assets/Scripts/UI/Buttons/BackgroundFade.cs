/*
 * Fades a RawImage's alpha toward a target in one coroutine at a time, keeping the last applied
 * alpha in a serialized field. Both SetAlpha overloads stop any running fade first, so the latest
 * call wins.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundFade : MonoBehaviour
{
    [SerializeField]
    private RawImage image;
    [SerializeField]
    private float alpha;
    private IEnumerator coroutine;

    public void Setup(Camera camera)
    {
        GetComponent<Canvas>().worldCamera = camera;
    }

    public void SetAlpha(float alpha)
    {
        if(coroutine != null) StopCoroutine(coroutine);
        coroutine = LerpAlpha(alpha, 0f);
        StartCoroutine(coroutine);
    }

    public void SetAlpha(float alpha, float lerpDuration)
    {
        if (coroutine != null) StopCoroutine(coroutine);
        coroutine = LerpAlpha(alpha, lerpDuration);
        StartCoroutine(coroutine);
    }

    /// <summary>
    /// Each frame lerps from the stored alpha toward the target by elapsed/duration. The loop ends
    /// before that fraction reaches 1, so the last two lines snap to the exact target. With a
    /// duration of 0 the loop is skipped and the target is applied inside StartCoroutine.
    /// </summary>
    private IEnumerator LerpAlpha(float alpha, float lerpDuration)
    {
        float elapsedTime = 0;

        while(elapsedTime < lerpDuration)
        {
            this.alpha = Mathf.Lerp(this.alpha, alpha, elapsedTime / lerpDuration);
            image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha);

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        this.alpha = alpha;
        image.color = new Color(image.color.r, image.color.g, image.color.b, this.alpha);
    }
}
