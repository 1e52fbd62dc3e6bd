/*
 * Represents one section of cloth that the player covers with the hand to stop a blow. Activate
 * starts a shrinking, fading target ring timed from that call. Warn, called by
 * TableclothAnimatorManager.Blow, opens a warning window: keeping the hand over the section while
 * the blower is idle wins it, and letting the window run out fails it. Each frame CheckIsHeld
 * decides coverage, tells the blower to hold or resume, and flags the hand graphic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WavingCloth : MonoBehaviour
{
    /// <summary>
    /// The integer values index TableclothAnimatorManager.ExitTimes, and the names double as
    /// Animator trigger and state names.
    /// </summary>
    public enum SectionZone{ 
        FarLeft = 0,
        MiddleLeft = 1,
        Middle = 2, 
        MiddleRight = 3,
        FarRight = 4
    }
    [Header("Bounds")]
    [SerializeField] float leftEdge;
    [SerializeField] float rightEdge;

    public SectionZone zone;
    /// <summary>
    /// A section is IDLE after Activate and WARNING after Warn, then WON or BLOWING. Only WARNING
    /// counts as playing.
    /// </summary>
    private enum State{
        INACTIVE,IDLE,WARNING,BLOWING,WON
    }


    [Header("Time")] 
    [SerializeField, TooltipAttribute("Animation will play at least this long")] private float minimumBlowSeconds = 1;
    [SerializeField] private float warningSeconds = 4;
    [SerializeField] private float holdRequiredSeconds = 1;
    [SerializeField] private float minigameSeconds = 20;
    [SerializeField] private float fadeStartTime = 4;
    [SerializeField] private float fadeEndTime = 8;
    [SerializeField, TooltipAttribute("Percent of discrepency of calculation range vs graphics width")] float diameterRangeFactor = 1;
    [SerializeField] AnimationCurve fadeCurve;

    [SerializeField] UnityEngine.Events.UnityEvent OnFail;

    [SerializeField] float heldStopwatch;
    [SerializeField] float warningStopwatch;
    [Header("Visual Bounds")]
    [SerializeField] float startingDiameter = 150;
    [SerializeField] float endingDiameter = 75;
    [SerializeField] float currentDiameter;
    [SerializeField] private State currentState;
    [SerializeField] float startTime = -10;
    [SerializeField] bool isHeld;
    public bool alreadyFailed;
    [SerializeField] OneDimensionalMovementMinigame Hand;
    [SerializeField] HandTableclothGraphics HandGraphics;
    [SerializeField] RectTransform Bounds;

    [SerializeField] Image BoundsImage;

    [SerializeField] GameObject Indicator;
    [SerializeField] ShakeRectTransform WarningGraphicDebug;
    [SerializeField] CanvasGroup CanvasGroup;

    [SerializeField] TableclothAnimatorManager BlowAnimation;

    public void Activate(){
        // startTime anchors shrink and fade, which both measure elapsed time from this call.
        startTime = Time.time;
        heldStopwatch = 0;
        currentState = State.IDLE;
        Indicator.SetActive(false);
        WarningGraphicDebug.gameObject.SetActive(false);
        alreadyFailed = false;
    }

    public void Warn(){
        heldStopwatch = 0;
        warningStopwatch = 0;
        currentState = State.WARNING;
        Indicator.SetActive(true);
        WarningGraphicDebug.gameObject.SetActive(true);
    }

    private void Update() {
        // Runs in every state and drives the blower and hand graphic as a side effect, but it only
        // reports held while WARNING.
        isHeld = CheckIsHeld();

        if(currentState == State.WARNING){
            warningState();
        }

        // Skipped while BLOWING so that fade does not overwrite the alpha set by the failure
        // flash.
        if(currentState != State.INACTIVE && currentState != State.BLOWING){
            shrink();
            fade();
        }
    }

    private void warningState(){
        warningStopwatch += Time.deltaTime;
        // Clamping caps the shake intensity at 0.5 and lets the >= test below match exactly at
        // warningSeconds.
        warningStopwatch = Mathf.Clamp(warningStopwatch, 0f, warningSeconds);

        WarningGraphicDebug.intensity = Mathf.Lerp(0.2f, 0.5f, warningStopwatch/warningSeconds);

        // Covering wins only once the blower is back in Idle and not preparing, so the hold must
        // last until the reversed animation finishes.
        if(isHeld && BlowAnimation.IsReady()){
            currentState = State.WON;
            Indicator.SetActive(false);
            WarningGraphicDebug.gameObject.SetActive(false);
        }else if(!isHeld && warningStopwatch >= warningSeconds){
            StartCoroutine(failure());
        }
    }

    IEnumerator failure(){
        bool firstFail = !alreadyFailed;
        // Leaving WARNING at once stops warningState from starting this coroutine again on the
        // next frame.
        currentState = State.BLOWING;
        OnFail?.Invoke();
        
        Indicator.SetActive(true);
        WarningGraphicDebug.gameObject.SetActive(false);

        // Only the first failure of the round flashes the bounds red three times, 0.25 s on and
        // 0.25 s off for 1.5 s in all, before hiding the group.
        if(firstFail){
            CanvasGroup.alpha = 1;
            BoundsImage.color = Color.red;        
            for(int i = 0; i < 3; i++){
                Bounds.SetActive(true);
                yield return new WaitForSeconds(0.25f);
                Bounds.SetActive(false);
                yield return new WaitForSeconds(0.25f);
            }
            CanvasGroup.alpha = 0;
        }

    }

    public void OnDrawGizmosSelected() {
        // Draws the section's span in the local space of Bounds as a box 60 units tall with a
        // centre line, using the same edge values as isCursorInRange.
        Gizmos.matrix = Bounds.localToWorldMatrix;
        Gizmos.color = Color.green;

        float left = leftEdge;
        float right = rightEdge;

        float top = 30;
        float middle = 0;
        float bottom = -30;

        Gizmos.DrawLine(new Vector3(left, top, 0), new Vector3(right, top, 0)); 
        Gizmos.DrawLine(new Vector3(left, middle, 0), new Vector3(right, middle, 0));
        Gizmos.DrawLine(new Vector3(left, bottom, 0), new Vector3(right, bottom, 0));
        Gizmos.DrawLine(new Vector3(left, top, 0), new Vector3(left, bottom, 0));
        Gizmos.DrawLine(new Vector3(right, top, 0), new Vector3(right, bottom, 0));
    }

    private bool CheckIsHeld(){

        bool cursorInRange = isCursorInRange();

        bool blowing = cursorInRange && currentState == State.WARNING;

        // Past minimumBlowSeconds into the warning the blower is held or reversed. Coverage before
        // that still counts as held, but the animation keeps playing.
        if(blowing && warningStopwatch > minimumBlowSeconds){
            //Disable the lingering animation in case it was playing it
            BlowAnimation.UndoBlowing(); 
        }else if(!cursorInRange && currentState == State.WARNING){
            BlowAnimation.ResumeBlowing(this);
        }

        if(blowing){
            HandGraphics.overlap();
        }
        return blowing;
    }

    public bool isCursorInRange(){
        // Compares world x and widens the section's edges by the hand's half width. Bounds at x
        // 100 with edges -50 and 50 and half width 30 accepts a hand x strictly between 20 and
        // 180.
        return Hand.transform.position.x > Bounds.position.x + leftEdge - HandGraphics.gameplayHalfWidth
                    && Hand.transform.position.x < Bounds.position.x + rightEdge + HandGraphics.gameplayHalfWidth;
    }

    private void shrink(){        
        // The diameter lerps from startingDiameter to endingDiameter over minigameSeconds since
        // Activate, then holds. With the defaults, 10 s in gives 112.5.
        float t = Mathf.Clamp01((Time.time - startTime)/minigameSeconds);
        currentDiameter = Mathf.Lerp(startingDiameter, endingDiameter, t);

        Bounds.SetWidth(currentDiameter);
        Bounds.SetHeight(currentDiameter);
    }

    private void fade(){
        // Alpha stays 1 until fadeStartTime, then follows fadeCurve until fadeEndTime. With 4 and
        // 8, at 6 s the curve is sampled at 0.5 and alpha is set to one minus that value.
        float progress = fadeCurve.Evaluate(Mathf.Clamp01((Time.time - startTime - fadeStartTime)/(fadeEndTime - fadeStartTime)));
        CanvasGroup.alpha = 1-progress;
    }

    public bool IsPlaying(){
        return currentState == State.WARNING;
    }

    public bool HasWon(){
        return currentState == State.WON;
    }
}
