/*
 * An interactable that can be flagged to play its animation only once. On Start, if it was already
 * used and is one-shot, it shows the last frame of a final action, stops the animator and disables
 * itself. PlayAnimationOnce starts or continues playback, and AutoInteract has the GameManager's
 * Oswald interact with it.
 */
using UnityEngine;

public class InteractableCommon : AdventureInteractable
{
    [SerializeField] private bool PlayableOnlyOnce;
    [SerializeField] private string FinalActionIfOnce;
    public bool InteractableWhenChased => this is InteractableHidingSpot || isDoor;

    protected override void Start() 
    {
        base.Start();
        if (HasInteractedWith && PlayableOnlyOnce)
        {
            customAnimator.SetAction(FinalActionIfOnce);
            // The last frame index is the frame count minus one, so an 8-frame action is left on
            // frame 7.
            customAnimator.Frame = customAnimator.GetActionFrameCount(customAnimator.Action, customAnimator.Direction) - 1;
            customAnimator.UpdateSprite(false);
            customAnimator.IsPlaying = false;
            this.enabled = false;
        }
    }
    public void PlayAnimationOnce() {
        customAnimator.Frame = customAnimator.IsPlaying ? customAnimator.Frame : 0;
        // && binds before ||, so a repeatable object always plays, while a one-shot one plays only
        // while Frame is below the frame count (Frame 3 of 8 plays, Frame 8 does not).
        customAnimator.IsPlaying = PlayableOnlyOnce && customAnimator.Frame < customAnimator.GetActionFrameCount(customAnimator.Action, customAnimator.Direction) || !PlayableOnlyOnce;
     }

    public override void UpdateState() {
        base.UpdateState();
    }

    public override void OnInteract(Component sender) {
        base.OnInteract(sender);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    public void AutoInteract() {
        GameManager.Instance.Oswald.InteractWith(this);
    }
}
