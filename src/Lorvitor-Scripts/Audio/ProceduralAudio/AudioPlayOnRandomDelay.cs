/*
 * Raises AudioPlayEvent on a repeating timer, once more right at Start if playOnStart is set, and
 * can skip each repeat by chance. Start draws the first delay and the repeat rate once each from
 * minDelay..maxDelay, so the interval does not change after that.
 */
using UnityEngine;
using UnityEngine.Events;

public class AudioPlayOnRandomDelay : MonoBehaviour
{
    [Header("Random Delay"), Tooltip("Minimum delay between audio play.")]
    [SerializeField] private float minDelay = 0;

    [Tooltip("Maximum delay between audio play.")]
    [SerializeField] private float maxDelay;

    [SerializeField] private bool playOnStart = false;

    [Header("Random Chance")]
    [SerializeField] private bool randomChanceToPlay = false;

    [Range(1, 100), Tooltip("Chance of a audio being played.")]
    [SerializeField] private float chancePercentage = 50;

    [Header("Callback"), Tooltip("Unity event invoked when the player randomly meet the chance.")]
    public UnityEvent AudioPlayEvent;

    // Start is called before the first frame update
    private void Start()
    {
        // invoke play sound effect before startup.
        if(playOnStart)
            AudioPlayEvent?.Invoke();

        InvokeRepeating("PlaySFX", Random.Range(minDelay, maxDelay), Random.Range(minDelay, maxDelay));
    }

    private void PlaySFX()
    {
        if(randomChanceToPlay)
        {
            // Random.value lies in 0..1, so with chancePercentage 50 the event fires when the roll
            // is at most 0.5 and is skipped above it.
            if(UnityEngine.Random.value > chancePercentage / 100)
            {
                return;
            }
        }

        AudioPlayEvent?.Invoke();
    }
}
