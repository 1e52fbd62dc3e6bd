/*
 * Fades a target GameObject toward a set alpha each time this component is enabled, using
 * LeanTween. The serialized fields, or the setters that overwrite them, give the target, start
 * delay, final alpha, duration and fade method. The delayed callback reads these fields when it
 * runs, so a setter called after enabling but before the delay ends still takes effect. Once the
 * delay passes, OnTweenStart fires, a tween starts by the chosen method, and OnTweenEnd fires from
 * that tween's completion callback. The unscaled flag picks InvokeDelayedUnscaled for the delay
 * and adds setIgnoreTimeScale(true) to the tween.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AutoAlphaTween : MonoBehaviour
{
    /// <summary>
    /// Chooses which LeanTween call does the fade, matched case by case in OnEnable.
    /// </summary>
    private enum AlphaChangeType
    {
        Default,
        CanvasGroup,
        Vertex,
        ByColor
    }

    [SerializeField]
    private AlphaChangeType alphaChangeType;

    [SerializeField]
    private GameObject targetObj;

    [SerializeField]
    private float delay = 0f;

    [SerializeField]
    private float alpha;

    [SerializeField]
    private float duration;

    [SerializeField]
    private bool unscaled;

    [SerializeField]
    private UnityEvent OnTweenStart;

    [SerializeField]
    private UnityEvent OnTweenEnd;

    /// <summary>
    /// Overload that stores the Transform's GameObject as the target.
    /// </summary>
    public void SetTarget(Transform target)
    {
        SetTarget(target.gameObject);
    }

    public void SetTarget(GameObject target)
    {
        targetObj = target;
    }

    public void SetDuration(float value)
    {
        duration = value;
    }

    public void SetAlpha(float value)
    {
        alpha = value;
    }

    public void SetDelay(float value)
    {
        delay = value;
    }

    protected void OnEnable()
    {
        if (unscaled)
        {
            this.InvokeDelayedUnscaled(delay, () =>
            {
                // OnTweenStart fires after the delay, just before the tween is built, not at the
                // moment of enabling.
                OnTweenStart?.Invoke();
                switch (alphaChangeType)
                {
                    case AlphaChangeType.Default:
                        // Default fades the GameObject itself with LeanTween.alpha.
                        LeanTween.alpha(targetObj, alpha, duration).setIgnoreTimeScale(true).setOnComplete(() => OnTweenEnd?.Invoke());
                        break;
                    case AlphaChangeType.CanvasGroup:
                        // If the target has no CanvasGroup, no tween starts and OnTweenEnd never
                        // fires, although OnTweenStart already has.
                        if (targetObj.TryGetComponent<CanvasGroup>(out var canvasGroup))
                        {
                            LeanTween.alphaCanvas(canvasGroup, alpha, duration).setIgnoreTimeScale(true).setOnComplete(() => OnTweenEnd?.Invoke());
                        }
                        break;
                    case AlphaChangeType.Vertex:
                        // Vertex mode fades through LeanTween.alphaVertex on the target.
                        LeanTween.alphaVertex(targetObj, alpha, duration).setIgnoreTimeScale(true).setOnComplete(() => OnTweenEnd?.Invoke());
                        break;
                    case AlphaChangeType.ByColor:
                        // ByColor keeps the current RGB and tweens only alpha through
                        // LeanTween.color. For example, a white graphic with alpha 0 gives the
                        // target colour (1,1,1,0). A MaskableGraphic is tried before a
                        // SpriteRenderer, so a UI graphic wins when both exist. If neither exists,
                        // nothing tweens and OnTweenEnd does not fire.
                        if (targetObj.TryGetComponent<MaskableGraphic>(out var mask))
                        {
                            LeanTween.color(targetObj,
                            new Color(mask.color.r,
                            mask.color.g,
                            mask.color.b,
                            alpha),
                            duration)
                            .setIgnoreTimeScale(true)
                            .setOnComplete(() => OnTweenEnd?.Invoke());
                        }
                        else if (targetObj.TryGetComponent<SpriteRenderer>(out var renderer))
                        {
                            LeanTween.color(targetObj,
                            new Color(renderer.color.r,
                            renderer.color.g,
                            renderer.color.b,
                            alpha),
                            duration)
                            .setIgnoreTimeScale(true)
                            .setOnComplete(() => OnTweenEnd?.Invoke());
                        }
                        break;
                    default:
                        break;
                }
            });
        }
        else
        {
            // Scaled-time branch: it has the same cases as above, but the delay uses InvokeDelayed
            // and the tweens follow Time.timeScale.
            this.InvokeDelayed(delay, () =>
            {
                OnTweenStart?.Invoke();

                switch (alphaChangeType)
                {
                    case AlphaChangeType.Default:
                        LeanTween.alpha(targetObj, alpha, duration).setOnComplete(() => OnTweenEnd?.Invoke());
                        break;
                    case AlphaChangeType.CanvasGroup:
                        if (targetObj.TryGetComponent<CanvasGroup>(out var canvasGroup))
                        {
                            LeanTween.alphaCanvas(canvasGroup, alpha, duration).setOnComplete(() => OnTweenEnd?.Invoke());
                        }
                        break;
                    case AlphaChangeType.Vertex:
                        LeanTween.alphaVertex(targetObj, alpha, duration).setOnComplete(() => OnTweenEnd?.Invoke());
                        break;
                    case AlphaChangeType.ByColor:
                        if (targetObj.TryGetComponent<MaskableGraphic>(out var mask))
                        {
                            LeanTween.color(targetObj,
                            new Color(mask.color.r,
                            mask.color.g,
                            mask.color.b,
                            alpha),
                            duration)
                            .setOnComplete(() => OnTweenEnd?.Invoke());
                        }
                        else if (targetObj.TryGetComponent<SpriteRenderer>(out var renderer))
                        {
                            LeanTween.color(targetObj,
                            new Color(renderer.color.r,
                            renderer.color.g,
                            renderer.color.b,
                            alpha),
                            duration)
                            .setOnComplete(() => OnTweenEnd?.Invoke());
                        }
                        break;
                    default:
                        break;
                }
            });
        }

    }
}
