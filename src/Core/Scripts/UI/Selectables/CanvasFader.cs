// The game's own type: fades a CanvasGroup in or out (a menu item's highlight), on unscaled time so that it works while paused.
using System.Collections;
using UnityEngine;

public class CanvasFader : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float fadeSeconds = 0.15f;

    private Coroutine fading;

    public void FadeIn() => FadeTo(1f);

    public void FadeOut() => FadeTo(0f);

    private void FadeTo(float alpha)
    {
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();

        if (fading != null)
            StopCoroutine(fading);

        if (!isActiveAndEnabled || fadeSeconds <= 0f)
        {
            canvasGroup.alpha = alpha;
            fading = null;
            return;
        }

        fading = StartCoroutine(Fade(alpha));
    }

    private IEnumerator Fade(float target)
    {
        while (!Mathf.Approximately(canvasGroup.alpha, target))
        {
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, target, Time.unscaledDeltaTime / fadeSeconds);
            yield return null;
        }
        fading = null;
    }
}
