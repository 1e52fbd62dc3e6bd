/*
 * Links a CustomAnimator action name to two UnityEvents, one for forward playback and one for
 * reverse. LoadAnimationEndEvent registers the matching event in the animator's
 * onSpecificActionOver under that action name. It also reports whether a non-empty name was set.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Unity adds an InteractableDoor to the GameObject if one is missing when this component is added.
/// </summary>
[RequireComponent(typeof(InteractableDoor))]
public class ExplicitAnimationEndEvent : MonoBehaviour
{
    [SerializeField]
    public CustomAnimator RelatedAnimator;

    [SerializeField]
    protected ExplicitAnimationEnd OnAnimationEndEvent;

    public string RelatedAnimation => OnAnimationEndEvent.animation;

    [System.Serializable]
    public struct ExplicitAnimationEnd
    {
        public string animation;
        public UnityEvent onAnimationEnd;
        public UnityEvent onAnimationEndReversed;
    }

    public bool LoadAnimationEndEvent(out ExplicitAnimationEnd explicitAnimationEnd, bool clear = true)
    {
        if(RelatedAnimator != null)
        {
            explicitAnimationEnd = OnAnimationEndEvent;
            // With clear left true, any entry already stored under this action name is removed
            // before the new one is added.
            if(clear)
                RelatedAnimator.onSpecificActionOver.Remove(OnAnimationEndEvent.animation);
            // The event is picked once, from PlayInReverse at load time, so a later change of
            // direction needs another load to switch events.
            RelatedAnimator.onSpecificActionOver.Add(OnAnimationEndEvent.animation, RelatedAnimator.PlayInReverse ? OnAnimationEndEvent.onAnimationEndReversed : OnAnimationEndEvent.onAnimationEnd);
            
            return explicitAnimationEnd.animation != string.Empty;
        }
        else
        {
            // The out value must be set on every path, so a missing animator yields an entry with
            // an empty name and false.
            explicitAnimationEnd = new ExplicitAnimationEnd() { animation = string.Empty };
            return false;
        }
        
    }

    private void EndCallback()
    {
        // Invokes the reverse event when the animator plays backwards, otherwise the forward one;
        // either may be null.
        if (RelatedAnimator.PlayInReverse)
        {
            OnAnimationEndEvent.onAnimationEndReversed?.Invoke();
        }
        else
        {
            OnAnimationEndEvent.onAnimationEnd?.Invoke();
        }
    }
}
