/*
 * Each time the object is enabled, it sets hasBeenActive and starts a timer that deactivates the
 * object after timerDuration seconds. StopTimer cancels the pending hide.
 */
using System.Collections;
using UnityEngine;

public class DropLadderText : MonoBehaviour
{
    public bool hasBeenActive = false;
    [SerializeField] private float timerDuration;

    private Coroutine timer;

    private void OnEnable()
    {
        hasBeenActive = true;
        timer =StartCoroutine(StartTimer());
    }

    private IEnumerator StartTimer()
    {
        yield return new WaitForSeconds(timerDuration);

        gameObject.SetActive(false);
    }
    public void StopTimer()
    {
        StopCoroutine(timer);
    }
}
