/*
 * Drives the blower animation that sends a cloth section into its warning and lets the player push
 * it back. The initializeFor methods pick one of two Animators, together with a table of per-zone
 * exit times. Blow triggers the zone's state, waits until that state is playing, then calls Warn
 * on the section. While the hand covers that section, UndoBlowing holds or reverses the animation
 * and ResumeBlowing lets it continue. Update drops the hold once the Animator is back in Idle.
 */
using UnityEngine;
using System.Collections;

public class TableclothAnimatorManager : MonoBehaviour
{ 
    [SerializeField] private Animator Animator;
    [SerializeField] private Animator PizzeriaAnimator;
    [SerializeField] private Animator HouseAnimator;
    [SerializeField] SpriteRenderer PizzeriaTablecloth;
    [SerializeField] Color PizzeraTableclothColor;
    [SerializeField] Color MasterBedBlanketColor;
    private string animatorIdleName = "Idle";
    [System.Serializable]
    public class ExitTimes{
        [SerializeField] private float[] times;

        public ExitTimes(float left, float middleLeft, float middle, float middleRight, float right){
            times = new float[]{left, middleLeft, middle, middleRight, right};
        }

        public float GetTime(WavingCloth.SectionZone Zone){
            // Indexes by the enum's integer value, so the five constructor arguments must stay in
            // order from FarLeft to FarRight.
            return times[(int)Zone]; 
        }

        public bool isEmpty(){
            return times == null || times.Length == 0;
        }
    }

    ExitTimes DiningroomTableExits = new ExitTimes(0.27027026f, 0.27027026f, 0.26027396f, 0.27027026f, 0.27027026f);
    /// <summary>
    /// With every exit time at 0, holdAnimation always takes the reverse branch for a non-negative
    /// normalized time.
    /// </summary>
    ExitTimes PizzeriaTableExits = new ExitTimes(0f, 0f, 0f, 0f, 0f);

    private bool isPreparingWarning;
    public bool IsPreparingToBlow => isPreparingWarning;

    WavingCloth currentClothSection;
    private bool isHeld;
    public ExitTimes ProperExitTimes;

    public void initializeForPizzeria(){
        Animator = PizzeriaAnimator;
        ProperExitTimes = PizzeriaTableExits;
        PizzeriaTablecloth.color = PizzeraTableclothColor;
    }
    public void initializeForHouse_Table(){
        Animator = HouseAnimator;
        ProperExitTimes = DiningroomTableExits;
    }
    public void initializeForHouse_Bed(){
        Animator = PizzeriaAnimator;
        ProperExitTimes = DiningroomTableExits;
        PizzeriaTablecloth.color = MasterBedBlanketColor;
    }

    [SerializeField] UnityEngine.Events.UnityEvent onStartBlow;

    public IEnumerator Blow(WavingCloth newClothSection){
        isHeld = false;
        currentClothSection = newClothSection;

        // The trigger and the state name are both the zone's enum name, for example MiddleLeft, so
        // the Animator's parameters and states must use those exact names.
        Animator.SetTrigger(currentClothSection.zone.ToString());
        isPreparingWarning = true;

        // Polls the state on layer 0 each frame. isPreparingWarning stays true meanwhile, so
        // IsReady and TableHidingMinigame.AllDone report busy.
        yield return new WaitUntil(() => Animator.GetCurrentAnimatorStateInfo(0).IsName(currentClothSection.zone.ToString()));

        currentClothSection.Warn();
        isPreparingWarning = false;
        // Resets Direction and IsHeld in case the previous section ended while held.
        holdAnimation(false);

        onStartBlow?.Invoke();
    }

    public bool IsReady(){
        return Animator.GetCurrentAnimatorStateInfo(0).IsName(animatorIdleName) && !isPreparingWarning;
    }

    public void UndoBlowing(){
        // Ignoring repeat calls keeps the direction chosen when the hold began, since CheckIsHeld
        // calls this every frame the hand stays in range.
        if(isHeld){
            return;
        }
        holdAnimation(true);
    }

    public void ResumeBlowing(WavingCloth newSection){
        // Only the section that was blown can resume, and only while it is still warning.
        if(newSection != currentClothSection){
            return;
        }
        if(!isHeld){
            return;
        }

        if(currentClothSection != null && currentClothSection.IsPlaying()){
            holdAnimation(false);
        }

    }

    private void Update() {
        if(isHeld){
            // Once a held animation has returned to Idle the hold is dropped, so the next Blow
            // starts with IsHeld false.
            if(Animator.GetCurrentAnimatorStateInfo(0).IsName(animatorIdleName)){
                holdAnimation(false);
            }            
        } 
    }
    private void holdAnimation(bool isHeld){
        this.isHeld = isHeld;
        // Falls back to the pizzeria table when no times were assigned or the serialized array is
        // empty. currentClothSection must be set before this runs, because its zone picks the
        // entry.
        if(ProperExitTimes == null || ProperExitTimes.isEmpty()){
            ProperExitTimes = PizzeriaTableExits;
        }
        float normalized = Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        float exitTime = ProperExitTimes.GetTime(currentClothSection.zone);

        if(isHeld){
            // Within 0.07 of the exit time counts as too late to keep going. With exit time 0.27
            // the threshold is 0.20, so at 0.15 the animation plays forward but held, while at
            // 0.25 it plays backward at 1.25 speed.
            if(normalized < exitTime - 0.07f){
                Animator.SetFloat("Direction", 1);
                Animator.SetBool("IsHeld", true);    
            }else{
                Debug.Log("~~ 1");
                Animator.SetFloat("Direction", -1.25f);
                Animator.SetBool("IsHeld", true);
            }
        }else{
            Animator.SetFloat("Direction", 1);
            Animator.SetBool("IsHeld", false);
        }
    }
}
