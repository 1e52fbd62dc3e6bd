/*
 * Controls one dangling spider whose button prompt, a MinigameQTE, starts shortly after the spider
 * is enabled. Mistakes speed up the fall through SpiderAnimationManager, and success kills and
 * swats the spider. Reaching failureHeight while the QTE is still waiting forces a fail and tells
 * the manager. SetToAutoDie makes the spider skip failure and mistake handling and succeed on its
 * own after a random delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FallingSpider : MonoBehaviour
{
    [Header("References")]
    public GameObject Graphic;
    public Animator animController;
    public MinigameQTE QTE;
    public SpiderHidingMinigame Manager;
    public SpiderAnimationManager AnimationManager;
    public SpiderSwatter Swatter;
    [Header("Settings")]
    public GameInput.KeyMap TargetGameInput;
    public float entranceSeconds = 0.5f;

    [SerializeField] bool isLeft;
    [SerializeField] bool AutoDie;
    public bool IsLeft => isLeft;
    public bool hasLost;
    [TooltipAttribute("The height at which the player has officially lost")]
    public float failureHeight = -8.56f;
    [Header("State")]
    [SerializeField] private bool hasWonQte;
    public bool WinComplete => hasWonQte && Time.time - winTime > 1; //Extra freeze frame at the end so the player can see the success
    private float winTime;

    [SerializeField] UnityEngine.Events.UnityEvent onSpiderKill;

    public void SetToAutoDie(){
        AutoDie = true;
    }

    private void Update() {
        failureCheck();
    }

    private void failureCheck(){
        if(AutoDie){
            return;
        }

        if(hasLost){
            return;
        }

        // hasLost makes this fire only once, and a QTE that is no longer waiting is not failed
        // again.
        if(Graphic.transform.position.y <= failureHeight && QTE.CurrentState == MinigameQTE.State.WAITING){
            hasLost = true;
            QTE.ForceFail();
            Manager?.SpiderFell();
        }
    }

    public void IncreaseSpeedOnMistake(float extraFactor = 1){
        if(AutoDie){
            return;
        }
        
        AnimationManager.IncreaseSpeed(extraFactor);

        // The speed increase always applies, but the extra jolt plays only when the manager
        // reports that a temporary speed boost is possible.
        if(Manager.IsTemporarySpeedBoostPossible){
            AnimationManager.Jolt();
        }

        QTE.PlayFailEffect();
    }

    public void OnEnable() {
        StartCoroutine(beginQTEdelay());
    }

    IEnumerator delayAutoDie(){
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3.5f));
        QTE.ForceSuccess();
    }

    IEnumerator beginQTEdelay(){
        // Waits a tenth of the dangle duration before the prompt appears, for example 0.3 s for a
        // 3 s dangle.
        yield return new WaitForSeconds(AnimationManager.dangleDuration/10);
        QTE.Begin(TargetGameInput, 100);
        if(AutoDie){
            // The forced success comes 1.5 to 3.5 s after the prompt begins.
            StartCoroutine(delayAutoDie());
        }
    }

    public void SucceededQTE(){
        onSpiderKill?.Invoke();

        AnimationManager.Kill();
        Swatter.Swat(this);
        hasWonQte = true;

        // WinComplete becomes true one second after this, so a success at 5 s completes once 6 s
        // have passed.
        winTime = Time.time;
    }

    public bool HasLost(){
        // A spider that has completed its win never counts as lost, even if its graphic later
        // drops below failureHeight.
        return !WinComplete && Graphic.transform.localPosition.y <= failureHeight;
    }

    public bool IsDone(){
        return WinComplete || Graphic.transform.localPosition.y <= failureHeight;
    }
}
