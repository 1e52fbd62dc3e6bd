/*
 * Runs the table hiding round. Unless it exits early, it spawns a random number of cloth warnings
 * one at a time, each after a random delay and only once the blower animation is idle. Blower.Blow
 * plays the blow for the chosen WavingCloth and then puts that section into its warning state,
 * which the player must cover with the Hand. When spawning ends and nothing is still warning or
 * preparing, onGameEnd fires, and the round is won unless a failure was recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public class TableHidingMinigame : MechanicHidingMinigame
{
    [SerializeField] FloatRange RandomDelay = new FloatRange(3, 6);
    [SerializeField] FloatRange RandomDelayFirst = new FloatRange(2, 4);

    [SerializeField, TooltipAttribute("Min inclusive, Max exclusive")] IntRange RandomFrequency = new IntRange(3, 6);    
    [SerializeField, Header("Debug")] int frequency;

    [SerializeField] int numSpawned;

    [SerializeField] string idleAnimName = "Idle";

    [SerializeField] int[] spawnOrder;

    [SerializeField] OneDimensionalMovementMinigame Hand;

    [SerializeField] WavingCloth[] ClothSections;
    [SerializeField] TableclothAnimatorManager Blower; 
    [SerializeField] UnityEngine.Events.UnityEvent onGameEnd;

    protected override void Initialize()
    {
        foreach(WavingCloth section in ClothSections){
            section.Activate();
        }
        // The sections are activated before this check, so their shrink and fade timers start even
        // when the round is skipped because Bonnie is nearby.
        if(SingletonMB<HidingLocationManager>.Instance != null && SingletonMB<HidingLocationManager>.Instance.IsBonnieNearby()){
            gameObject.SetActive(false);
            return;
        }

        // Integer Random.Range excludes Max, so the default range of 3 to 6 gives 3, 4 or 5
        // warnings.
        frequency = UnityEngine.Random.Range(RandomFrequency.Min, RandomFrequency.Max);
        
        StartCoroutine(Spawning());
    }

    private WavingCloth getRandomCloth(){
        // Sections under the hand are excluded and the rest are shuffled by a random key. First
        // throws if the hand covers every section.
        return ClothSections.Where(Cloth => !Cloth.isCursorInRange()).OrderBy(Cloth => UnityEngine.Random.Range(0, 1f)).First();
    }

    public void OnFail(){
        Fail();
        foreach(WavingCloth cloth in ClothSections){
            // Marking every section stops the red flash from repeating on later failures.
            cloth.alreadyFailed = true;
        }
    }

    IEnumerator Spawning(){
        yield return spawnClothes();

        // Blow sets IsPreparingToBlow before its first yield, so this wait cannot pass in the gap
        // between the last spawn and its warning starting.
        yield return new WaitUntil(() => AllDone());
        onGameEnd?.Invoke();

        if(!HasFailed){
            m_HasWon = true;
        }
        else{
            yield return spawnClothes();
        }
    }

    IEnumerator spawnClothes(){
        while(numSpawned < frequency){
            if(numSpawned == 0){
                // The first warning uses the shorter RandomDelayFirst range, and each later one
                // uses RandomDelay.
                yield return new WaitForSeconds(UnityEngine.Random.Range(RandomDelayFirst.Min, RandomDelayFirst.Max));
            }else{
                yield return new WaitForSeconds(UnityEngine.Random.Range(RandomDelay.Min, RandomDelay.Max));
            }

            // Waiting for Idle means a new blow never starts while the previous animation is still
            // playing or reversing.
            yield return new WaitUntil(() => Blower.IsReady());

            WavingCloth newCloth = getRandomCloth();
            StartCoroutine(Blower.Blow(newCloth));

            numSpawned++;
        }
    }

    private bool AllDone(){
        if(Blower.IsPreparingToBlow){
            return false;
        }
        for(int i = 0; i < ClothSections.Length; i++){
            if(ClothSections[i].IsPlaying()){
                return false;
            }
        }
        return true;
    }

    public override void Clear()
    {
        onGameEnd?.Invoke();
        gameObject.SetActive(false);
    }
    public override void OnApplicationFocus(bool hasFocus) { }
    public override bool OnMoveInput(InputAction.CallbackContext ctx){
        OnGameInput(ctx);
        Hand.Move(ctx);

        return DefaultInputConsumption;
    }

    protected override void DifficultyLevel1() { }
    protected override void DifficultyLevel2() { }
    protected override void DifficultyLevel3() { }
}
