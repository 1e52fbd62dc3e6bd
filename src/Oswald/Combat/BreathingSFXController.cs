/*
 * Turns breathing events into inspector-chosen sound events. Hold and release each pick a normal
 * or a hard variant, depending on whether Oswald is hiding. A gasp replays the hard hold variant.
 * The listeners exist only while the component is enabled.
 */
using UnityEngine;

public class BreathingSFXController : MonoBehaviour
{
    [SerializeField] private UnityEngine.Events.UnityEvent OnHoldNormalBreath;
    [SerializeField] private UnityEngine.Events.UnityEvent OnHoldHardBreath;
    [SerializeField] private UnityEngine.Events.UnityEvent OnReleaseNormalBreath;
    [SerializeField] private UnityEngine.Events.UnityEvent OnReleaseHardBreath;


    private void OnEnable()
    {
        BreathingSystem.OnHoldBreath.AddListener(PlayOnHoldEvents);
        BreathingSystem.OnReleaseBreath.AddListener(PlayOnReleaseEvents);
        BreathingSystem.OnGasp.AddListener(PlayOnGaspEvent);
    }

    private void OnDisable()
    {
        BreathingSystem.OnHoldBreath.RemoveListener(PlayOnHoldEvents);
        BreathingSystem.OnReleaseBreath.RemoveListener(PlayOnReleaseEvents);
        BreathingSystem.OnGasp.RemoveListener(PlayOnGaspEvent);
    }

    private void PlayOnHoldEvents()
    {
        // If GameManager or Oswald is missing, the null checks fall through to the else branch and
        // the hard variant plays.
        if (SingletonMB<GameManager>.Instance != null &&
            SingletonMB<GameManager>.Instance.Oswald != null &&
            SingletonMB<GameManager>.Instance.Oswald.IsHiding)
        {
            OnHoldNormalBreath?.Invoke();
        }
        else
        {
            OnHoldHardBreath?.Invoke();
        }
    }

    private void PlayOnReleaseEvents()
    {
        if (SingletonMB<GameManager>.Instance != null &&
            SingletonMB<GameManager>.Instance.Oswald != null &&
            SingletonMB<GameManager>.Instance.Oswald.IsHiding)
        {
            OnReleaseNormalBreath?.Invoke();
        }
        else
        {
            OnReleaseHardBreath?.Invoke();
        }

    }

    /// <summary>
    /// On an expired hold, OnReleaseBreath fires before OnGasp. A gasp therefore plays a release
    /// sound first and then the hard hold sound.
    /// </summary>
    private void PlayOnGaspEvent()
    {
        OnHoldHardBreath?.Invoke();
    }
}
