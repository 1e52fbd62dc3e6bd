/*
 * Counts toward goal and fires OnCountReachedEvent when AddCount reaches it. The counter can
 * optionally be reset, and randomStart picks a starting value.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoCounterGateEvent : MonoBehaviour
{
    public int counter;
    public bool randomStart;
    public int goal;
    public UnityEvent OnCountReachedEvent;
    public bool DontResetCounter;
    public bool DontInvokeOnCount;

    private void Start()
    {
        if(randomStart)
        {
            // Random.Range with ints excludes the maximum, so the start lies in 0 to goal-1.
            counter = Random.Range(0,goal);
        }
    }
    
    public void AddCount() {
        // For example, with goal 3 and counter 2, AddCount makes it 3 and fires, then resets it to
        // 0. With DontResetCounter the counter stays at 3 or more, so every later call fires
        // again.
        if(++counter >= goal) {
            if(!DontResetCounter) {
                counter = 0;
            }
            if(!DontInvokeOnCount) {
                OnCountReachedEvent?.Invoke();
            }
        }
    }

    public void RemoveCount() {
        // The counter never goes below zero.
        if(counter > 0) {
            counter--;
        }
    }

    public void InvokeIfConditionsMet() {
        if(counter >= goal) {
            OnCountReachedEvent?.Invoke();
        }
    }

    public void ResetCount() {
        counter = 0;
    }
}
