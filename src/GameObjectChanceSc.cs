/*
 * Rolls once when the object starts, then invokes either the success event or the failure event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
public class GameObjectChanceSc : MonoBehaviour
{
    [SerializeField] protected float fChancePercentage;
    [SerializeField] protected UnityEvent onEventSucceed, onEventFail;
    private void Start()
    {
        double fRandomGenerated = new System.Random().NextDouble();
        Debug.LogError(string.Format("RandomGenerated: {0}",fRandomGenerated));
        // NextDouble lies in [0, 1), so fChancePercentage works as a fraction: 0.25 succeeds about
        // one time in four, and 1 or more always succeeds.
        if (fRandomGenerated < fChancePercentage)
        {
            onEventSucceed?.Invoke();
        }
        else
        {
            onEventFail?.Invoke();
        }
    }
}
