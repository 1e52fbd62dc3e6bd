/*
 * On request, fires one of two events depending on whether the animator's reverse state matches
 * the chosen expectation.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnReverseAnimationEvent : MonoBehaviour
{
    public CustomAnimator animRef;

    public bool CheckIfNotReversed;

    public UnityEvent OnConditionMatched;

    public UnityEvent OnConditionNotMatched;

    public void CheckCondition()
    {
        // A missing animator makes both comparisons false, so the not-matched event fires.
        if ((CheckIfNotReversed && animRef?.PlayInReverse == false) ||
            (!CheckIfNotReversed && animRef?.PlayInReverse == true))
        {
            OnConditionMatched?.Invoke();
        }
        else
        {
            OnConditionNotMatched?.Invoke();
        }
    }
}
