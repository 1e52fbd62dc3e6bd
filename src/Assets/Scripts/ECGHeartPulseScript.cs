/*
 * On start, cancels running tweens, then grows the object and fades it out over half a second.
 */
using UnityEngine;

public class ECGHeartPulseScript : MonoBehaviour
{
    void Start()
    {
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, new Vector3(0.055f, 0.055f), 0.5f).setEase(LeanTweenType.easeOutCirc);
        LeanTween.alpha(gameObject, 0f, 0.5f);
    }
}
