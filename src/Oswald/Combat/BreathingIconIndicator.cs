/*
 * While the indicator object is active, this mirrors the BreathingSystem singleton's state on a
 * gauge every frame. An animator bool switches between the hold and release icons, and the fill
 * image shows how far the current hold has gone toward the gasp limit. A second animator plays one
 * of three tiers based on that fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class BreathingIconIndicator : MonoBehaviour
{
    [SerializeField] private Animator iconAnim;
    [SerializeField] private Animator lungsFillAnim;
    [SerializeField] private GameObject iconIndicator;
    [SerializeField] private Canvas currentCanvas;
    [SerializeField] private bool isMinigame;

    [SerializeField] private Image breathingFillGauge;

    private void Update()
    {
        // reference the camera to do reorientation
        currentCanvas.worldCamera = Camera.main;

        // update UI component of the breathing gauge fill amount
        if (iconIndicator.activeSelf)
        {
            // Inhaling counts as release, so the hold icon appears only once the inhale finishes.
            // An exhale overrides both cases and keeps the hold icon until the exhale ends.
            if ((SingletonMB<BreathingSystem>.Instance.IsInInhaleSequence
                || !SingletonMB<BreathingSystem>.Instance.isHoldingBreath)
                && !SingletonMB<BreathingSystem>.Instance.IsInExhaleleSequence
                )
            {
                ShowReleaseBreath();
            }
            else if (SingletonMB<BreathingSystem>.Instance.IsInExhaleleSequence
                || SingletonMB<BreathingSystem>.Instance.isGasping
                || SingletonMB<BreathingSystem>.Instance.isHoldingBreath)
            {
                ShowHoldBreath();
            }

            // The fill is HoldTime divided by MAX_HOLD_THRESHOLD, so 2.75 s held gives 0.5 and
            // plays Tier 2; with no hold active the fill is 0. A fill above 0.65 plays Tier 3 and
            // a fill below 0.35 plays Tier 1. A fill of exactly 0.35 or 0.65 matches no branch, so
            // the previous tier keeps playing.
            breathingFillGauge.fillAmount = SingletonMB<BreathingSystem>.Instance.isHoldingBreath ? SingletonMB<BreathingSystem>.Instance.HoldTime /
            BreathingSystem.MAX_HOLD_THRESHOLD : 0;


            //INDICATOR ANIMATION UPDATE

            if (breathingFillGauge.fillAmount > 0.65f)
            {
                lungsFillAnim.Play("Tier 3");
            }
            else if (breathingFillGauge.fillAmount < 0.65f && breathingFillGauge.fillAmount > 0.35f)
            {
                lungsFillAnim.Play("Tier 2");
            }
            else if (breathingFillGauge.fillAmount < 0.35f)
            {
                lungsFillAnim.Play("Tier 1");
            }
        }
    }

    private void ShowHoldBreath()
    {
        iconAnim.SetBool("Hold", true);
    }

    private void ShowReleaseBreath()
    {
        iconAnim.SetBool("Hold", false);
    }
}
