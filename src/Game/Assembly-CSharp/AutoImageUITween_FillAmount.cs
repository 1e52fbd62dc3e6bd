/*
 * Moves the fill amount of the Image on this GameObject to fillAmount over duration seconds, after
 * a delay, and fires events at the start and end. Without an Image, nothing runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AutoImageUITween_FillAmount : MonoBehaviour
{
    public float fillAmount;
    public float duration;
    public float delay;
    public bool useUnscaledTime;

    public UnityEvent OnTweenBegin;
    public UnityEvent OnTweenEnd;

    private void OnEnable()
    {
        if (TryGetComponent<Image>(out var image))
        {
            StartCoroutine(TweenFillAmount(image));
        }
    }

    private IEnumerator TweenFillAmount(Image image)
    {
        // The delay always uses real time, whatever useUnscaledTime is set to.
        yield return new WaitForSecondsRealtime(delay);
        OnTweenBegin?.Invoke();
        // The speed is fixed from the gap at the start. Going from 0.2 to 1 over 2 seconds moves
        // 0.4 per second.
        float delta = Mathf.Abs(fillAmount - image.fillAmount) / duration;

        // MoveTowards lands exactly on the target, so this exact comparison does end the loop.
        while (image.fillAmount != fillAmount)
        {
            if (useUnscaledTime)
                image.fillAmount = Mathf.MoveTowards(image.fillAmount, fillAmount, delta * Time.unscaledDeltaTime);
            else
                image.fillAmount = Mathf.MoveTowards(image.fillAmount, fillAmount, delta * Time.deltaTime);
            yield return null;
        }

        OnTweenEnd?.Invoke();
    }
}
