/*
 * After enabling, rolls once at once and then once per interval, until a roll lands at or below
 * Chance, and then fires OnChanceSuccess a single time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AutoEventChancePerSecond : MonoBehaviour
{
    [SerializeField]
    private float Chance;

    [SerializeField]
    private float IntervalInSeconds = 1;

    [SerializeField]
    private UnityEvent OnChanceSuccess;

    private void OnEnable()
    {
        StartCoroutine(WaitForChance());
    }

    private IEnumerator WaitForChance()
    {
        // Each failed roll waits one interval. With Chance 0.25 and a 1-second interval, the
        // expected wait is about 3 seconds, which is 3 failures on average.
        while (Random.Range(0f, 1f) > Chance)
        {
            yield return new WaitForSeconds(IntervalInSeconds);
        }

        OnChanceSuccess?.Invoke();
    }
}
