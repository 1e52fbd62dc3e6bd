/*
 * Rolls a random chance and fires the success or failure event, on enable when onEnable is set, or
 * whenever RollDice is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoEventChance : MonoBehaviour
{
    [SerializeField]
    private bool onEnable = true;

    [SerializeField]
    private float chance = 0.05f;

    [SerializeField]
    private UnityEvent OnChanceSuccess;

    [SerializeField]
    private UnityEvent OnChanceFailed;

    private void OnEnable()
    {
        if (onEnable)
        {
            RollDice();
        }
    }

    public void RollDice()
    {
        // The comparison is inclusive. Chance 0.05 succeeds on about 5% of rolls, and a chance of
        // 1 or more always succeeds.
        if (Random.Range(0f, 1f) <= chance)
        {
            OnChanceSuccess?.Invoke();
        }
        else
            OnChanceFailed?.Invoke();
    }
}
