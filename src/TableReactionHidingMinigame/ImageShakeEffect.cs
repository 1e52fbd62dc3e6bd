/*
 * Jitters a UI image's anchored position by up to magnitude on each axis every frame for duration
 * seconds, then puts it back where it started.
 */
using UnityEngine;

public class ImageShakeEffect : MonoBehaviour
{
    public RectTransform imageRectTransform;
    public float duration;
    public float magnitude;

    public void ImageShake()
    {
        StartCoroutine(Shake());
    }

    private System.Collections.IEnumerator Shake()
    {
        // Captured before shaking so the final reset returns to the exact start and not to a
        // jittered spot; a duration of zero or less skips the loop and only resets.
        Vector3 originalPosition = imageRectTransform.anchoredPosition;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            Debug.Log("Shaking - elapsed time: " + elapsed);

            float offsetX = Random.Range(-1f, 1f) * magnitude;
            float offsetY = Random.Range(-1f, 1f) * magnitude;

            imageRectTransform.anchoredPosition = new Vector2(originalPosition.x + offsetX, originalPosition.y + offsetY);

            elapsed += Time.deltaTime;

            yield return null;
        }

        Debug.Log("Shake finished");
        imageRectTransform.anchoredPosition = originalPosition;
    }
}
