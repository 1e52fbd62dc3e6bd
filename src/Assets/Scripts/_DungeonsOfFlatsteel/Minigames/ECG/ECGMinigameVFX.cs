/*
 * Public hooks that play the success or failure MMFeedbacks set, so UnityEvents can trigger them.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

public class ECGMinigameVFX : MonoBehaviour
{
    public MMFeedbacks _SuccessFeedback;
    public MMFeedbacks _FailedFeedback;


    public void PlaySuccessVFX()
    {
        _SuccessFeedback.PlayFeedbacks();
    }

    public void PlayFailedVFX()
    {
        _FailedFeedback.PlayFeedbacks();
    }
}
