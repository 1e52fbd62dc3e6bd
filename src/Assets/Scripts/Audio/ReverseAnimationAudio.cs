/*
 * CheckifReverse raises onAnimationReverse when animRef is set to play in reverse, and
 * onAnimationNotReverse otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReverseAnimationAudio : MonoBehaviour
{
    public CustomAnimator animRef;
    public UnityEvent onAnimationReverse;
    public UnityEvent onAnimationNotReverse;

    public void CheckifReverse()
    {
      if (animRef.PlayInReverse)
        {
            onAnimationReverse?.Invoke();
        }
        else
        {
            onAnimationNotReverse?.Invoke();
        }
    }
    
  
}
