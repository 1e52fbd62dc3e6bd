/*
 * Keeps a list of the hearts currently in range of this catcher, fires UnityEvents as hearts
 * enter, and resolves player presses against that list. HeartInRange appends each heart in arrival
 * order and HeartOutOfRange removes it, so index 0 is always the oldest heart still tracked.
 * DestroyFirstHeart, CaptureFirstHeart and DetectHeartsInRange act on that list. When the list is
 * empty, the first two report a miss to the active HeartbeatMinigameScript, but only once
 * MissVulnerable has been set by Start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class HeartCatcher : MonoBehaviour
{

    /// <summary>
    /// Each radius falls back to 60 when the HeartDataScriptableObject instance is null. In this
    /// class the radii are only drawn as gizmos.
    /// </summary>
    public float perfectCaptureRadius => SingletonSO<HeartDataScriptableObject>.Instance?.V1_PerfectCaptureRadius ?? 60;
    public float acceptableCaptureRadius => SingletonSO<HeartDataScriptableObject>.Instance?.V1_AcceptableCaptureRadius ?? 60;
    public float detectionRadius => SingletonSO<HeartDataScriptableObject>.Instance?.V1_DetectionRadius ?? 60;
    public bool AutoSuccessInRange = false;
    /// <summary>
    /// Stays false until the delayed callback from Start sets it. Until then, presses on an empty
    /// list count as no miss.
    /// </summary>
    private bool MissVulnerable = false;

    public List<Heart> HeartsInRange = new();
    public MixedAudioPlayer DetectionSFX;

    public UnityEvent OnDetectSuccess, OnDetectPerfect, OnDetectAcceptable, OnDetectFailed;
    public UnityEvent OnAnyHeartInRange, OnBadHeartInRange;
    [FormerlySerializedAs("OnHeartInRange")] public UnityEvent OnWhiteHeartInRange, OnWhiteHeartInAcceptableRange, OnWhiteHeartInPerfectRange;
    public void Start() { this.InvokeDelayed(5, () => MissVulnerable = true); }
    public void HeartInRange(Heart heart)
    {
        // List.Add allows duplicates, and HeartOutOfRange removes only one copy per call.
        HeartsInRange.Add(heart);
        if (AutoSuccessInRange) OnDetectSuccess?.Invoke();
        OnAnyHeartInRange?.Invoke();
        // A heart fires either the white-heart event or the bad-heart event, never both.
        // OnAnyHeartInRange has already fired for both kinds.
        if (!heart.isBadHeart)
        {
            OnWhiteHeartInRange?.Invoke();

            return;
        }
        OnBadHeartInRange?.Invoke();

    }
    public void HeartOutOfRange(Heart heart)
    {
        HeartsInRange.Remove(heart);
    }
    public void DestroyFirstHeart()
    {
        if (HeartsInRange.Count > 0)
        {
            // This is the oldest tracked heart. It is taken off the list before DestroyHeart, so
            // later presses move on to the next heart.
            Heart heart = HeartsInRange.FirstOrDefault();
            if (heart is not null)
            {
                HeartOutOfRange(heart);
                heart.enabled = false;
                heart.captured = true;
                heart.DestroyHeart();


            }
        }
        else if (HeartsInRange != null && HeartsInRange.Count == 0 && MissVulnerable)
        {
            // A miss is counted only when the active minigame is a HeartbeatMinigameScript. In any
            // other minigame an empty press does nothing.
            if (SingletonMB<BaseMinigame>.Instance is HeartbeatMinigameScript script)
            {
                script.HeartMissed();
            }
        }
    }
    public void CaptureFirstHeart()
    {
        if (HeartsInRange.Count > 0)
        {
            Heart heart = HeartsInRange.FirstOrDefault();
            if (heart is not null)
            {
                // Unlike DestroyFirstHeart, this does not remove the heart from HeartsInRange
                // itself.
                heart.enabled = false;
                heart.captured = true;
                heart.invoked = true;

                heart.Pop();
            }
        }
        else if (HeartsInRange != null && HeartsInRange.Count == 0 && MissVulnerable)
        {
            if (SingletonMB<BaseMinigame>.Instance is HeartbeatMinigameScript script)
            {
                script.HeartMissed();
            }
        }
    }

    public void DetectHeartsInRange()
    {
        DetectionSFX?.PlayAudio();
        // Detection only checks whether the list is non-empty. It does not look at the heart's
        // kind or distance.
        if (HeartsInRange.Count > 0)
        {
            OnDetectSuccess?.Invoke();
            return;

        }
        OnDetectFailed?.Invoke();
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, perfectCaptureRadius);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, acceptableCaptureRadius);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, detectionRadius);

    }
}
