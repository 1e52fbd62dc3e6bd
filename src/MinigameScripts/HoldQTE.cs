/*
 * Shows a hold-to-complete button prompt. Holding the matching input for holdRequirement seconds
 * fills ProgressBar and fires OnSuccess once. The action is looked up in InputActions by the name
 * of TargetGameInput. HoldQTEController passes press and release events through AttemptHold and
 * AttemptRelease, which compare them against that action. Releasing early resets the bar, and
 * wrongButtonEffect shakes the graphic and tints the button for warningDuration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class HoldQTE : MonoBehaviour
{
    [Header("Settings")]
    public InputActionAsset InputActions;
    public GameInput.KeyMap TargetGameInput;
    [SerializeField] private float holdRequirement = 1;
    [SerializeField] private Color defaultColor;
    [SerializeField] private Color mistakeColor = Color.red;
    [SerializeField] private float warningDuration = 0.5f;
    private float WarningSpeed = 60;
    private float FlashingSpeed = 0.3f;

    [Header("References")]
    [SerializeField] ConvertUISpriteImageScript Button;
    public GameObject Graphic;
    public Image ProgressBar;
    public Image buttonImage;    
    public UnityEvent OnSuccess;

    [Header("State")]
    public bool isActive;
    [SerializeField] bool isHeld;
    [SerializeField] float holdStartTime;
    [SerializeField] bool isTimeUp;
    [SerializeField] bool hasWon;
    public bool hasLost;

    private InputAction inputAction;

    private void Start() {
        Button.Parse(TargetGameInput);
        Button.enabled = true;

        setAction();
    }

    private void setAction(){
        // The KeyMap value's name must match an action name in the asset. Otherwise inputAction
        // stays null and no event's action will match it.
        inputAction = InputActions.FindAction(TargetGameInput.ToString());
    }

    public void Update()
    {
        if(!isActive || !isHeld || hasWon){
            return;
        }

        // Progress is elapsed hold time over the required hold, so with holdRequirement 1, holding
        // for 0.4 s fills 0.4 of the bar.
        float raw = (Time.time - holdStartTime)/holdRequirement;

        float clamped = Mathf.Clamp01(raw);
        ProgressBar.fillAmount = clamped;
        // success sets hasWon, which makes the early return above skip later updates, so OnSuccess
        // fires only once.
        if(clamped >= 1){
            success();
        }
    }

    private void success(){
        hasWon = true;
        OnSuccess?.Invoke();
        successEffect();
    }


    private void BeginHoldEffect(){

    }

    private void ReleaseEffect(){
        ProgressBar.fillAmount = 0;
    }

    private void successEffect(){
        Graphic.SetActive(false);
    }

    public void wrongButtonEffect(){
        StartCoroutine(Shake());
        StartCoroutine(ChangeColor());
    }

    IEnumerator Shake(){
        float elapsedTime = 0f;
        float distance = 0.2f;

        // Starting and ending at the origin means overlapping mistakes do not leave the graphic
        // offset.
        Graphic.transform.localPosition = Vector3.zero;

        while(elapsedTime < warningDuration){
            // Oscillates up to 0.2 units either side at 60 radians per second, driven by
            // Time.time.
            float newX = Mathf.Sin(Time.time * WarningSpeed) * distance;            
            Graphic.transform.localPosition = new Vector3(newX, 0, 0);

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        Graphic.transform.localPosition = Vector3.zero;
    }

    IEnumerator ChangeColor(){
        float elapsedTime = 0f;

        buttonImage.color = mistakeColor;

        while(elapsedTime < warningDuration){
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        buttonImage.color = defaultColor;
    }

    public bool AttemptHold(InputAction otherAction){
        // Presses are refused while the prompt is inactive, won or lost, so the controller moves
        // on to the next QTE.
        if(!isActive || hasWon || hasLost){
            return false;
        }

        if(otherAction == inputAction){
            isHeld = true;
            // Each accepted press restarts the timer, so pressing again starts the hold from zero.
            holdStartTime = Time.time;
            BeginHoldEffect();
            return true;
        }

        return false;
    }

    public bool AttemptHold(){
        // Passing its own action always matches, so this fails only on the active, won and lost
        // checks.
        return AttemptHold(inputAction);
    }

    public bool AttemptRelease(InputAction otherAction){
        if(otherAction != inputAction){
            return false;
        }

        // A matching release is claimed even when the prompt is inactive, which stops the
        // controller from passing it to later QTEs. Only an active prompt resets its bar.
        if(isActive){
            isHeld = false;
            ReleaseEffect();
        }

        return true;
    }
}
