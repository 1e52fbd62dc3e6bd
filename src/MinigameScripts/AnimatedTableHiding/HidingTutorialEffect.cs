/*
 * Fades a tutorial RectTransform in to targetOpacity or out to zero with LeanTween, ignoring time
 * scale so it still animates while the game is paused. A repeated call in the same direction
 * returns early, so a running tween is not restarted.
 */
using UnityEngine;

public class HidingTutorialEffect : MonoBehaviour
{
    [SerializeField] RectTransform Rect;
    [SerializeField] float targetOpacity = 0.75f;
    [SerializeField] float appearSeconds = 1f;
    [SerializeField] float disappearSeconds = 1f;     

    [SerializeField] private bool isAppearing;
    [SerializeField] private bool isDisappearing;
    public bool isVisible;

    public void Appear(){
        if(isAppearing){
            return;
        }
        isAppearing = true;
        isDisappearing = false;

        isVisible = true;

        // Cancelling first lets a fade reverse from the current alpha instead of competing with
        // the opposite tween.
        LeanTween.cancel(Rect);
        LeanTween.alpha(Rect, targetOpacity, appearSeconds).setIgnoreTimeScale(true);
    }

    public void Disappear(){
        if(isDisappearing){
            return;
        }
        isAppearing = false;
        isDisappearing = true;

        isVisible = false;

        LeanTween.cancel(Rect);
        LeanTween.alpha(Rect, 0, disappearSeconds).setIgnoreTimeScale(true);
    }
}
