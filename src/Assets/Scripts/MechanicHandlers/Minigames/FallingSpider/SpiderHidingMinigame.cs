/*
 * Runs the falling-spider hiding minigame. On start it shuffles the spiders and releases them one
 * at a time after random delays, and every update it checks whether each spider has either been
 * beaten or lost. A mistake speeds up the spiders whose prompt is still waiting. On the hardest
 * level, a mistake made while none are waiting releases the next spider early and restarts the
 * release loop after it. Difficulty hooks scale entry time, fall speed and dangle time, and all
 * four face buttons feed the shared prompt controller.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class SpiderHidingMinigame : MechanicHidingMinigame
{
    public FallingSpider[] Spiders;

    public FloatRange RandomDelay = new FloatRange(0.25f, 2f);
    public FloatRange MashingDelay = new FloatRange(0f, 0.25f);

    [SerializeField] private MinigameQteManager QTEcontroller;

    [SerializeField] private MixedAudioPlayer OswaldReactSfx;

    [SerializeField] private CameraShake ScreenShake;
    [SerializeField] private float shakeAmount = 0.05f;

    [SerializeField] private bool AllSpidersDone;

    [SerializeField] private bool hasSpiderFallen;
    [SerializeField] private UnityEngine.Events.UnityEvent onSpiderDrop;
    [SerializeField] private UnityEngine.Events.UnityEvent OnQTEBegin;

    public bool IsTemporarySpeedBoostPossible = false;

    public bool spawnImmediateIfEarly = false;

    [Header("Difficulty")]
    [SerializeField] private float[] StartSpeed_DifficultyLevels = new float[]
    {
        .6f,
        1f,
        2f,
    };
    [SerializeField] private float[] DangleDurations_DifficultyLevels = new float[]
    {
        2.5f,
        2.25f,
        .6f,
    };

    private int descentIndex = 0;

    private Coroutine DescendProcess;

    private float immediateSpawnCooldown = 1f;
    private float immediateSpawnTime;

    public override int Priority => 800000;

    public void PlayerMistake()
    {
        bool anySpidersOnScreen = false;
        foreach (FallingSpider spider in Spiders)
        {
            // A spider counts as on screen while its prompt is in the WAITING state, and only
            // those spiders are sped up.
            if (spider.QTE.CurrentState == MinigameQTE.State.WAITING)
            {
                anySpidersOnScreen = true;
                spider.IncreaseSpeedOnMistake();
            }

            
        }
        // An early spawn happens only when no spider is waiting and spawnImmediateIfEarly is set,
        // which DifficultyLevel3 does.
        if (!anySpidersOnScreen  && spawnImmediateIfEarly)
        {
            SpawnNextImmediately();
        }
    }

    private bool anySpidersOnscreen()
    {
        foreach (FallingSpider spider in Spiders)
        {
            if (spider.QTE.CurrentState == MinigameQTE.State.WAITING)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Calls Fail straight away instead of waiting for checkSuccess to see every spider finish.
    /// </summary>
    public void SpiderFell()
    {
        OswaldReactSfx.PlayAudio();
        hasSpiderFallen = true;
        Fail();
    }

    bool hasAnyFailed = false;
    bool isDone = false;
    protected override void UpdateCode()
    {
        checkSuccess();
    }

    private void checkSuccess()
    {
        if (isDone)
            return;

        // Reset on each pass. Any spider that has neither lost nor won returns early, so the
        // outcome is decided only once every spider has finished.
        hasAnyFailed = false;

        foreach (FallingSpider Spider in Spiders)
        {
            if (Spider.hasLost)
            {
                hasAnyFailed = true;
            }
            else if (!Spider.WinComplete)
            {
                return;
            }
        }

        // The isDone latch makes the result apply once; later calls return at the top.
        isDone = true;

        if (hasAnyFailed)
        {
            Fail();
        
        } else
        {
            m_HasWon = true;
            return;
        }
    }

    protected override void Initialize()
    {
        // When the hiding-location manager reports Bonnie nearby, the minigame disables itself and
        // spawns nothing.
        if (SingletonMB<HidingLocationManager>.Instance != null && SingletonMB<HidingLocationManager>.Instance.IsBonnieNearby())
        {
            gameObject.SetActive(false);
            return;
        }
        RandomizeOrder();

        DescendProcess = StartCoroutine(DescendAll());

        // Recording the start time makes the one-second early-spawn cooldown also count from
        // initialization.
        immediateSpawnTime = Time.time;
    }

    private IEnumerator DescendAll(int startIndex = 0)
    {
        // descentIndex is a field so that SpawnNextImmediately can see how far the loop has got
        // and restart it after that point.
        descentIndex = startIndex;
        while (descentIndex < Spiders.Length)
        {
            float startDelay = getDelay();

            yield return new WaitForSeconds(startDelay);
            descendSpider(descentIndex);

            descentIndex++;
   
        }
    }

    /// <summary>
    /// The early-spawn path passes speedup, which gives that spider an immediate speed increase.
    /// </summary>
    private void descendSpider(int index, bool speedup = false)
    {
        Spiders[index].gameObject.SetActive(true);

        if (speedup)
        {
            Spiders[index].IncreaseSpeedOnMistake();
        }
        onSpiderDrop?.Invoke();
        OnQTEBegin?.Invoke();
    }

    private void SpawnNextImmediately()
    {
        if (Time.time - immediateSpawnTime < immediateSpawnCooldown)
            return;
        else
            immediateSpawnTime = Time.time;

        // Stopping all coroutines cancels the delay pending in DescendAll before a new loop starts
        // at the next index.
        StopAllCoroutines();

        if (descentIndex < Spiders.Length)
        {
            descendSpider(descentIndex, true);
        }
        // Example: with three spiders at index 1, spider 1 drops now and the new loop starts at 2
        // after a fresh random delay.
        descentIndex++;
        DescendProcess = StartCoroutine(DescendAll(descentIndex));
    }

    private void RandomizeOrder()
    {
        // Reference: https://www.geeksforgeeks.org/python-program-to-randomize-an-array-using-clever-algorithm/

        List<FallingSpider> newList = new List<FallingSpider>();
        for (int i = 0; i < Spiders.Length; i++)
        {
            // Each spider is inserted at a random slot clamped to the current list length.
            // Example: with five spiders, a roll of 3 into a two-item list inserts at index 2, the
            // end.
            int index = Mathf.Clamp(UnityEngine.Random.Range(0, Spiders.Length), 0, newList.Count()); // Get Random Spot
            newList.Insert(index, Spiders[i]);
        }

        Spiders = newList.ToArray();

    }

    private  float getDelay()
    {
        return UnityEngine.Random.Range(RandomDelay.Min, RandomDelay.Max);
    } 

    public override void Clear()
    {
        gameObject.transform.SetActive(false);
    }

    /// <summary>
    /// Overridden with an empty body, so focus changes do nothing here.
    /// </summary>
    public override void OnApplicationFocus(bool hasFocus) { }



    /// <summary>
    /// Each level divides entranceSeconds by its start speed: level 1's 0.6 turns 1 second into
    /// about 1.67, and level 3's 2 halves it.
    /// </summary>
    protected override void DifficultyLevel1()
    {
        foreach (FallingSpider spider in Spiders)
        {
            spider.entranceSeconds = spider.entranceSeconds / StartSpeed_DifficultyLevels[0];
            spider.AnimationManager.difficultySpeedFactor = StartSpeed_DifficultyLevels[0];
            spider.AnimationManager.dangleDuration = DangleDurations_DifficultyLevels[0];
        }
    }

    protected override void DifficultyLevel2()
    {
        foreach (FallingSpider spider in Spiders)
        {
            spider.entranceSeconds = spider.entranceSeconds / StartSpeed_DifficultyLevels[1];
            spider.AnimationManager.difficultySpeedFactor = StartSpeed_DifficultyLevels[1];
            spider.AnimationManager.dangleDuration = DangleDurations_DifficultyLevels[1];
        }
        IsTemporarySpeedBoostPossible = true;
    }

    protected override void DifficultyLevel3()
    {
        foreach (FallingSpider spider in Spiders)
        {
            spider.entranceSeconds = spider.entranceSeconds / StartSpeed_DifficultyLevels[2];
            spider.AnimationManager.difficultySpeedFactor = StartSpeed_DifficultyLevels[2];
            spider.AnimationManager.dangleDuration = DangleDurations_DifficultyLevels[2];
        }
        IsTemporarySpeedBoostPossible = true;
        spawnImmediateIfEarly = true;
    }

    /// <summary>
    /// Automatic play makes each spider die by itself and turns off the prompt controller.
    /// </summary>
    protected override void EnableAutomaticGameplay()
    {
        foreach (FallingSpider spider in Spiders)
        {
            spider.SetToAutoDie();
        }

        QTEcontroller.Deactivate();
    }

    /// <summary>
    /// Each face-button handler does the same two steps: generic game input, then the prompt
    /// controller.
    /// </summary>
    public override bool OnMinigameRNorthInput(InputAction.CallbackContext ctx)
    {
        OnGameInput(ctx);
        QTEcontroller.OnInput(ctx);
        return DefaultInputConsumption;
    }
    public override bool OnMinigameRSouthInput(InputAction.CallbackContext ctx)
    {
        OnGameInput(ctx);
        QTEcontroller.OnInput(ctx);
        return DefaultInputConsumption;

    }
    public override bool OnMinigameREastInput(InputAction.CallbackContext ctx)
    {
        OnGameInput(ctx);
        QTEcontroller.OnInput(ctx);
        return DefaultInputConsumption;
    }
    public override bool OnMinigameRWestInput(InputAction.CallbackContext ctx)
    {
        OnGameInput(ctx);
        QTEcontroller.OnInput(ctx);
        return DefaultInputConsumption;
    }
}
