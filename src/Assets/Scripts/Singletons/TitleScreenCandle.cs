/*
 * Plays the Candle Pulse animation at random intervals: a coroutine waits a random time between
 * minTime and maxTime, plays the clip, waits for it to pass its end, and repeats until destroyed.
 */
using System.Collections;
using UnityEngine;

public class TitleScreenCandle : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private float minTime;
    [SerializeField] private float maxTime;

    private Coroutine animationCoroutine;

    void Start()
    {
        if (animator)
            animator.GetComponent<Animator>();

        animationCoroutine = StartCoroutine(PlayAnimationAtARandomTime());
    }

    public IEnumerator PlayAnimationAtARandomTime()
    {
        yield return new WaitForSeconds(Random.Range(minTime, maxTime));
        animator.Play("Candle Pulse");

        while (true)
        {
            // A normalizedTime above 1 means the state has run past one full length; for a looping
            // state this is reached after its first cycle.
            yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f);
            yield return new WaitForSeconds(Random.Range(minTime, maxTime));
            animator.Play("Candle Pulse");
        }
    }

    void OnDestroy()
    {
        if (animationCoroutine != null)
            StopCoroutine(animationCoroutine);
    }
}
