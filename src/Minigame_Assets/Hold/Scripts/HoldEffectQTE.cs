/*
 * Drives the held-button feedback for a skill check. hold sets the held color and slowly tweens
 * the scale toward smallScale along HoldCurve. release sets the unheld color, cancels that tween
 * and punches the scale toward bigScale. Initialize clears tweens and restores unit scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class HoldEffectQTE : MonoBehaviour
{
    public AnimationCurve HoldCurve;
    public float shrinkDuration = 8f;
    public float growDuration = .15f;
    public Vector3 smallScale;
    public Vector3 bigScale;
    public Color unheldColor = Color.red;
    public Color heldColor = Color.white;

    public Image image;

    public void Initialize()
    {
        image.color = heldColor;
        LeanTween.cancel(gameObject);
        transform.localScale = Vector3.one;
    }

    public void hold()
    {
        image.color = heldColor;
        // LeanTween code
        LeanTween.scale(gameObject, smallScale, shrinkDuration).setEase(HoldCurve);
    }

    public void release()
    {
        image.color = unheldColor;
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, bigScale, growDuration).setEase(LeanTweenType.punch);
    }
}
