/*
 * Tracks an irritation status for each child of the animatronics parent and runs a game-over
 * glitch. On every tick of the repeating update, one random relaxed animatronic becomes
 * getting_irritated and is tinted toward newColor over 4 seconds. It becomes irritated when the
 * tween completes. EnableIrritationInvoke sets an animatronic back to relaxed after a random 1–2
 * second wait. GameOver is added to callGameover on enable and removes itself when it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NoxLibrary;
using UnityEngine;
using Random = UnityEngine.Random;

public class AnimatronicsManagerGuardDuty : SingletonMB<AnimatronicsManagerGuardDuty>
{
    [HideInInspector] public AnimatronicsStatus animatronicsStatus;
    [SerializeField] private GameObject animatronicsParent;
    [SerializeField] private GameObject gameOverGlitch;

    public Dictionary<GameObject, AnimatronicsStatus> animatronicsState = new Dictionary<GameObject, AnimatronicsStatus>();

    public Color newColor = new Color32(54, 1, 6, 255);

    [HideInInspector]
    public enum AnimatronicsStatus
    {
        relaxed,
        getting_irritated,
        irritated
    }

    float irritateInterval = .5f;

    public delegate IEnumerator GameFinishCalls();
    public GameFinishCalls callGameover;

    void Start()
    {
        foreach (Transform item in animatronicsParent.transform)
        {
            // Only the direct children present at Start are tracked, and each starts relaxed.
            animatronicsState[item.gameObject] = AnimatronicsStatus.relaxed;
        }

        // The repeat rate is read here, once.
        InvokeRepeating("UpdateAnimatronics", 0, irritateInterval);
    }
    
    void OnEnable()
    {
        callGameover += GameOver;
    }

    void UpdateAnimatronics()
    {
        irritateInterval = Random.Range(.5f, .99f);
        var relaxedUnits = animatronicsState
            .Where(x => x.Value == AnimatronicsStatus.relaxed)
            .Select(x => x.Key);
        // When no animatronic is relaxed, this tick changes nothing.
        if (relaxedUnits.Count() == 0)
            return;

        var irritatedUnit = relaxedUnits.Random(Random.value);
        animatronicsState[irritatedUnit] = AnimatronicsStatus.getting_irritated;

        // The unit is marked getting_irritated right away, so later ticks cannot pick it again
        // while its 4-second tint is running.
        LeanTween.color(irritatedUnit, newColor, 4).setOnComplete(() => {
            animatronicsState[irritatedUnit] = AnimatronicsStatus.irritated;
        });
    }

    public IEnumerator EnableIrritationInvoke(GameObject animatronic)
    {
        yield return new WaitForSeconds(Random.Range(1f, 2f));
        animatronicsState[animatronic] = AnimatronicsStatus.relaxed;
    }


    public IEnumerator GameOver()
    {
        // Unsubscribes before showing the glitch, so later invocations of callGameover do not run
        // GameOver again.
        callGameover -= GameOver;
        gameOverGlitch.SetActive(true);
        yield return new WaitForSeconds(4);
    }
}
