/*
 * Drives the insanity icon Animator from BaseInsanitySystem every frame. It hides the icon during
 * cinematics or before the system is ready. It sets the SanityLevel integer to the current level.
 * With a one-in-a-thousand chance per frame, it restarts the animation state named for that level.
 */
using UnityEngine;

public class InsanityIconHandler : MonoBehaviour
{
    [SerializeField]
    private Animator insanityIconAnimator;

    private string[] triggerAnims = new string[5] { "Normal", "Low", "Medium", "High", "Max" };

    private float[] thresholdValues = new float[5] { 0f, 25f, 50f, 75f, 90f };

    private InsanityLevels current;

    private int currentIndex;

    private int randomTwitchValue;

    private bool hasCinematic;

    private void OnEnable()
    {
        if (SingletonMB<BaseInsanitySystem>.Instance != null)
        {
            // Without the singleton, current keeps its default value.
            current = SingletonMB<BaseInsanitySystem>.Instance.playerInsanityLevel;
        }
        insanityIconAnimator.SetInteger("SanityLevel", (int)current);
    }

    private void Update()
    {
        HandleInsanityIconVisibility();
        HandleInsanityIcon();
        RandomTwitchAnimation();
    }

    private void HandleInsanityIcon()
    {
        InsanityLevels insanityLevel = SingletonMB<BaseInsanitySystem>.Instance.playerInsanityLevel;
        if (current != insanityLevel)
        {
            current = insanityLevel;
        }
        insanityIconAnimator.SetInteger("SanityLevel", (int)insanityLevel);
    }

    private void RandomTwitchAnimation()
    {
        // The integer range is 0 to 999, so drawing 0 has a one in a thousand chance each frame.
        randomTwitchValue = Random.Range(0, 1000);
        if (randomTwitchValue == 0)
        {
            ForceAnimationUpdate();
        }
    }

    private void HandleInsanityIconVisibility()
    {
        // Oswald being inactive while not hiding is treated as a cinematic.
        hasCinematic = !SingletonMB<GameManager>.Instance.Oswald.gameObject.activeSelf && !SingletonMB<GameManager>.Instance.Oswald.IsHiding;
        insanityIconAnimator.gameObject.SetActive(!hasCinematic && SingletonMB<BaseInsanitySystem>.Instance.InsanitySystemReady);
    }

    private void ForceAnimationUpdate()
    {
        // Layer -1 with normalized time 0 replays the state from its start.
        insanityIconAnimator.Play(triggerAnims[(int)current], -1, 0f);
    }

    private InsanityLevels ResolveInsanityLevel()
    {
        // Counts the thresholds above zero that the heart rate reaches: a rate of 60 passes 25 and
        // 50, stops at 75 and gives 2.
        int num = 0;
        for (int i = 0; i < triggerAnims.Length - 1; i++)
        {
            if (!(HeartRateSystem.CurrentHeartRate >= thresholdValues[i + 1]))
            {
                break;
            }
            num++;
        }
        return (InsanityLevels)num;
    }
}
