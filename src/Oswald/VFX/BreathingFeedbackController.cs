/*
 * While enabled, this sets animator triggers from the static breathing events. A gasp sets the
 * same release trigger as a normal release.
 */
using UnityEngine;

public class BreathingFeedbackController : MonoBehaviour
{
    [SerializeField]
    private Animator _Animator;

    private void OnEnable()
    {
        BreathingSystem.OnHoldBreath.AddListener(OnHoldBreath);
        BreathingSystem.OnReleaseBreath.AddListener(OnReleaseBreath);
        // An expired hold fires OnReleaseBreath and later OnGasp, so one gasp sets the release
        // trigger twice.
        BreathingSystem.OnGasp.AddListener(OnReleaseBreath);
    }

    private void OnDisable()
    {
        BreathingSystem.OnHoldBreath.RemoveListener(OnHoldBreath);
        BreathingSystem.OnReleaseBreath.RemoveListener(OnReleaseBreath);
        BreathingSystem.OnGasp.RemoveListener(OnReleaseBreath);
    }


    private void OnHoldBreath()
    {
        _Animator.SetTrigger("HoldBreath");
    }

    private void OnReleaseBreath()
    {
        _Animator.SetTrigger("ReleaseBreath");
    }
}
