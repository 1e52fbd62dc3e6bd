/*
 * Animates a post-processing Volume's weight with LeanTween. PlayAnimation tweens from the current
 * weight to TargetWeight with ping-pong looping, and its completion starts a second tween back to
 * 0 that raises OnAnimationEnd.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;

public class VolumeAnimator : MonoBehaviour
{
    public bool PlayOnEnable;
    public float TargetWeight;
    public float TweenDuration;
    public int PingPongLoops = 3;
    
    [SerializeField]
    private Volume _targetVolume;
 
    public UnityEvent OnAnimationStart;
    public UnityEvent OnAnimationEnd;
    
    private void OnEnable()
    {
        // Runs on every enable, not just the first.
        if (PlayOnEnable)
            PlayAnimation();
    }

    public void PlayAnimation()
    {
        {
            // The start value is the weight when the call is made, so a call in mid-animation
            // begins from wherever the volume currently sits.
            LeanTween.value(_targetVolume.weight, TargetWeight, TweenDuration)
                .setOnUpdate(UpdateVolumeWeight)
                .setOnStart(() =>
                {
                    OnAnimationStart?.Invoke();
                })
                .setOnComplete(() =>
                {
                    // The return to zero starts only from this completion callback, so
                    // OnAnimationEnd follows the first tween's completion.
                    TweenBackToZero();
                })
                .setLoopPingPong(PingPongLoops);
        }
    }
    
    private void UpdateVolumeWeight(float weight)
    {
        _targetVolume.weight = weight;
    }
    
    private void TweenBackToZero()
    {
        LeanTween.value(_targetVolume.weight, 0f, TweenDuration)
            .setOnUpdate(UpdateVolumeWeight)
            .setOnComplete(() =>
            {
                OnAnimationEnd?.Invoke();
            });
    }
}
