/*
 * Runs a two-lane catching minigame. A spawn coroutine waits a random delay, picks a free lane and
 * a toy or ball, and starts a per-toy coroutine that begins the roll, opens a quick-time event
 * (QTE) on that lane once the roll passes a progress threshold, and reopens the lane after a
 * catch. The lane flags and lane indices are shared by the spawn loop, the index picker and the
 * per-toy coroutines. Each QTE failure reported by the QTE manager is counted, and the game fails
 * once the count exceeds the difficulty's allowance. The game is won when all spawns are done and
 * the lanes settle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BedGameMechanics : MechanicHidingMinigame
{
    /// <summary>
    /// One rollable item. time is the full budget in seconds from the start of the roll to the end
    /// of its QTE, and setTimeFactor scales it in place. Input is the key the lane's QTE asks for.
    /// </summary>
    [System.Serializable]
    public struct Toy
    {
        public string name;
        public string entranceAnimation;
        public string animationName;
        public GameInput.KeyMap Input;
        public float time;
        public Color color;
    }
    /// <summary>
    /// Indexed by night minus one, clamped to 0..4. Night 3 uses .10, and every night from 5 on
    /// uses 1, so every spawn is a ball.
    /// </summary>
    [SerializeField] private float[] BallProbabilityPerNight = new float[] { 0, 0, .10f, .30f, 1f };
    [SerializeField] private Toy[] RollableToys;
    /// <summary>
    /// Indexed with the same random index as RollableToys, so it needs at least as many entries.
    /// </summary>
    [SerializeField] private Toy[] RollableBalls;
    [SerializeField] private FloatRange RepeatDelay = new FloatRange(0f, 3f);
    [SerializeField] private IntRange IterationRange = new IntRange(3, 7);

    /// <summary>
    /// Spawn compares this with the lane's roll progress every frame and opens the QTE on the first
    /// frame progress reaches it.
    /// </summary>
    [SerializeField, Tooltip("Percentage into roll animation")]
    private float ProgressToBeginQte = .15f;

    /// <summary>
    /// Lane occupancy and the toy index held in each lane. randomToyIndex reads the index of a
    /// closed lane so that both lanes never show the same toy.
    /// </summary>
    [SerializeField] private bool isLeftOpen = true;
    [SerializeField] private bool isRightOpen = true;
    [SerializeField] private int indexOnLeft = -1;
    [SerializeField] private int indexOnRight = -1;

    [SerializeField] private int numSpawned = 0;
    [SerializeField] private int targetIterations = 0;
    [SerializeField] private int currentNight = 0;

    /// <summary>
    /// Counts QTE failures reported by QteManager. Fail runs once this exceeds failuresAllowed, so
    /// with failuresAllowed 1 the second failure ends the game.
    /// </summary>
    [SerializeField] private int failCount = 0;

    [SerializeField] private int failuresAllowed = 0;

    /// <summary>
    /// Each array is indexed 0, 1, 2 by DifficultyLevel1, 2 and 3.
    /// </summary>
    [Header("Difficulty")]
    [SerializeField] FloatRange[] RepeatDelays_DifficultyLevels
                = new FloatRange[] { new FloatRange(3, 5), new FloatRange(1, 4), new FloatRange(.5f, 3.5f) };

    [SerializeField] IntRange[] IterationRanges_DifficultyLevels
                = new IntRange[] { new IntRange(2, 6), new IntRange(4, 7), new IntRange(4, 9) };

    [SerializeField] float[] timeFactors_DifficultyLevels = new float[] { 1.5f, 1, .8f };

    [SerializeField] private MinigameQteManager QteManager;
    [SerializeField] private DualToyAnimations Graphics;
    public MixedAudioPlayer SuccessSFX;
    public MixedAudioPlayer CarEntrance;
    public MixedAudioPlayer BallEntrance;
    public MixedAudioPlayer MouseEntrance;

    public override void OnApplicationFocus(bool hasFocus)
    {
        // bed should not depend on focus
    }


    protected override void Initialize()
    {
        isLeftOpen = isRightOpen = true;
        numSpawned = 0;
        // Integer Random.Range excludes the upper bound, so IntRange(3, 7) gives 3 to 6 spawns.
        // The range read is whichever IterationRange is set when Initialize runs.
        targetIterations = Random.Range(IterationRange.Min, IterationRange.Max);

        QteManager.HideAll();

        StartCoroutine(SpawnLoop());
        // The subscription is removed in OnDestroy.
        QteManager.OnFailed += FailQte;

        currentNight = GameManager.GetCurrentNight();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        QteManager.OnFailed -= FailQte;
    }

    private void FailQte()
    {
        Debug.Log("~~ FAIL QTE");
        failCount++;
        if (failCount > failuresAllowed)
        {
            Fail();
        }
    }

    IEnumerator SpawnLoop()
    {
        // Main spawn loop
        while (numSpawned < targetIterations)
        {
            // Float Random.Range includes both ends, so RepeatDelay (0, 3) waits anywhere from 0
            // to 3 seconds before each spawn.
            yield return new WaitForSeconds(Random.Range(RepeatDelay.Min, RepeatDelay.Max));

            // Make sure toys can fit
            yield return new WaitUntil(() => { return isLeftOpen || isRightOpen; });
            // Checked after the waits so that a game which failed in the meantime spawns nothing
            // more.
            if (HasFailed)
                yield break;

            // chooseSide only reads the flags. randomToyIndex runs while the chosen lane is still
            // marked open, so it treats only the other lane as blocked. The chosen lane is closed
            // right after that.
            bool LeftIsAvailable = chooseSide();

                Toy spawnToy;

                // generate random toy
                int toyIndex = randomToyIndex();

                if (LeftIsAvailable)
                {
                    indexOnLeft = toyIndex;
                    isLeftOpen = false;
                }
                else
                {
                    indexOnRight = toyIndex;
                    isRightOpen = false;
                }

                spawnToy = chooseToyOrBall(toyIndex);

                numSpawned++;
                // Spawn runs alongside this loop, so up to two toys can roll at once.
                StartCoroutine(Spawn(spawnToy, LeftIsAvailable));
        } // end while

        // wait for previous spawns
        yield return new WaitUntil(() => { return areBothLanesDone(); });
        // m_HasWon is set only if no failure ended the game while the last toys rolled.
        if (!HasFailed)
            m_HasWon = true;
    } // end coroutine

    /// <summary>
    /// A failed QTE leaves its lane closed, because Spawn reopens a lane only when its QTE did not
    /// fail. Both lanes open means every toy has settled. With exactly one failure, one open lane
    /// is enough, so the lane still held by the failed toy does not block the win.
    /// </summary>
    bool areBothLanesDone()
    {
        return failCount == 1 && (isLeftOpen || isRightOpen) || (isLeftOpen && isRightOpen);
    }

    /// <summary>
    /// Returns true for the left lane. When both lanes are open it is a coin flip; otherwise it
    /// picks whichever lane is open. With neither open it logs a warning and returns false, a case
    /// SpawnLoop avoids by waiting for an open lane first.
    /// </summary>
    bool chooseSide()
    {
        if (isLeftOpen && isRightOpen)
        {
            if (Random.Range(0f, 1f) < .5f)
                return true;
            else
                return false;
        }
        else if (isLeftOpen)
            return true;
        else if (isRightOpen)
            return false;

        Log.Warning("Neither left or right side available for toy.");
        return false;
    }


    /// <summary>
    /// A roll against ballProb decides between the toy and the ball at the same index. A
    /// probability of 1 always gives a ball, because the float range includes 1.
    /// </summary>
    Toy chooseToyOrBall(int toyIndex)
    {
        int arrayIndex = Mathf.Clamp(currentNight - 1, 0, 4);
        float ballProb = BallProbabilityPerNight[arrayIndex];
        if (Random.Range(0f, 1f) <= ballProb)
        {
            return RollableBalls[toyIndex];
        }

        return RollableToys[toyIndex];
    }

    /// <summary>
    /// Returns an index in 0..RollableToys.Length-1 that differs from the index in the occupied
    /// lane. For example, with 4 toys and index 2 in the closed lane, max drops to 3,
    /// Random.Range(0, 3) gives 0 to 2, and 2 shifts to 3. The result is then 0, 1 or 3 with equal
    /// odds.
    /// </summary>
    int randomToyIndex()
    {
        // there are two lanes, it is impossible to have the same toy in both lanes

        int max = RollableToys.Length;
        bool hasBlocked = false;
        int blockedIndex = -1;

        // if one lane is open, we have to make sure you don't grab the same number twice
        if (!isLeftOpen || !isRightOpen)
        {
            hasBlocked = true;

            if (!isLeftOpen)
                blockedIndex = indexOnLeft;
            else if (!isRightOpen)
                blockedIndex = indexOnRight;
        }

        // offset maximum range to fit within range we are in.
        if (hasBlocked)
            max--;// we do this because if one has already been chosen there is one less option
                  //left to choose from

        int randomIndex = Random.Range(0, max);

        // if index is too close to index used by the other lane, shift it up
        if (hasBlocked && randomIndex >= blockedIndex)
        {
            randomIndex++;
        }

        return randomIndex;
    }

    /// <summary>
    /// Drives one toy through its lane: it marks the lane taken, starts the roll, opens that lane's
    /// QTE and plays the catch on a win. After a win the lane reopens once the catch animation
    /// ends. After a failure the animation stops and the lane stays closed.
    /// </summary>
    IEnumerator Spawn(Toy toy, bool spawnLeft)
    {
        if (spawnLeft)
            isLeftOpen = false;
        else
            isRightOpen = false;

        Graphics.StartRolling(toy, spawnLeft);
        // Recorded so that the QTE gets only the time left after the roll reached the QTE point.
        float startTime = Time.time;
        
        // wait for roll to start
        yield return null;
        
        // wait for qte point
        while (Graphics.getProgress(spawnLeft) < ProgressToBeginQte)
        {
            yield return null;
        }

        // For example, a toy with time 3 that took 0.5 s to reach the QTE point gets a 2.5 s QTE.
        float time = toy.time - Time.time + startTime;
        // QTE slot 0 is the left lane and slot 1 the right lane.
        MinigameQTE qte = QteManager.PlayQTE(spawnLeft ? 0 : 1, toy.Input, time);

        if (PlayAutomatic)
        {
             StartCoroutine(delayAutoCatch(toy.Input, time));
        }

        // Wait until a result is determined
        yield return null; // added to give time to get the positive or negative result of QteManager
        yield return new WaitUntil(() => { return qte.CurrentState != MinigameQTE.State.WAITING; });

        if (qte.CurrentState == MinigameQTE.State.WON)
        {
            Graphics.Catch(spawnLeft);
            SuccessSFX.PlayAudio();
            yield return null; //wait for next frame for SetTriger to get differentiated by animator
            yield return new WaitUntil(() => { return Graphics.isAnimationDone(spawnLeft); }); //waits for catch animation
        }

        if (qte.CurrentState == MinigameQTE.State.FAILED)
        {
            Graphics.StopAnimating(spawnLeft);
        }
        else if (spawnLeft)
            isLeftOpen = true;
        else
            isRightOpen = true;
    }

    //++++++++++++++++++++++++++++++++++
    // Difficulty Handler
    //++++++++++++++++++++++++++++++++++


    protected override void DifficultyLevel1()
    {
        // Overwrites the active delay and iteration ranges. Initialize reads IterationRange when
        // it draws targetIterations.
        RepeatDelay = RepeatDelays_DifficultyLevels[0];
        IterationRange = IterationRanges_DifficultyLevels[0];
        // Level 1 stretches every roll time by 1.5 and tolerates one failed QTE.
        setTimeFactor(timeFactors_DifficultyLevels[0]);
        failuresAllowed = 1;
    }
    protected override void DifficultyLevel2()
    {
        RepeatDelay = RepeatDelays_DifficultyLevels[1];
        IterationRange = IterationRanges_DifficultyLevels[1];
        setTimeFactor(timeFactors_DifficultyLevels[1]);
        failuresAllowed = 0;
    }
    protected override void DifficultyLevel3()
    {
        RepeatDelay = RepeatDelays_DifficultyLevels[2];
        IterationRange = IterationRanges_DifficultyLevels[2];
        setTimeFactor(timeFactors_DifficultyLevels[2]);
        failuresAllowed = 0;
    }

    /// <summary>
    /// Multiplies the serialized toy and ball times in place, so a factor of 1.5 turns a 2 s toy
    /// into 3 s. A second call multiplies again instead of starting from the inspector value.
    /// </summary>
    void setTimeFactor(float factor)
    {
        for (int i = 0; i < RollableToys.Length; i++)
        {
            RollableToys[i].time *= factor;
        }

        for (int i = 0; i < RollableBalls.Length; i++)
        {
            RollableBalls[i].time *= factor;
        }
    }

    /// <summary>
    /// In automatic play, Spawn also starts delayAutoCatch for each QTE.
    /// </summary>
    protected override void EnableAutomaticGameplay()
    {
        // clear
        QteManager.Deactivate();
    }


    /// <summary>
    /// Waits a random time inside the QTE window, then feeds the QTE key to QteManager. The window
    /// is trimmed by 0.2 s at each end where it fits. maxTime 1 gives 0.2 to 0.8 s, maxTime 0.3
    /// gives 0.2 to 0.3 s, and maxTime 0.1 gives 0 to 0.1 s.
    /// </summary>
    IEnumerator delayAutoCatch(GameInput.KeyMap key, float maxTime)
    {
        float min = .2f;
        float max = maxTime - .2f;

        // use max time if max time is too small
        if (min > maxTime)
            min = 0;

        // fully use max if max < min
        if (max < min)
            max = maxTime;

        // wait for random amount of seconds
        yield return new WaitForSeconds(Random.Range(min, max));

        if (!QteManager.OnAutoInput(key.ToString()))
        {
            // succeed if it didn't result in losing
            m_HasWon = true;
        }
    }

    //++++++++++++++++++++++
    // Input Management
    //++++++++++++++++++++++

    public override bool OnMinigameRSouthInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        // Each of the four face-button handlers passes the input to OnGameInput and then to
        // QteManager, and returns DefaultInputConsumption.
        OnGameInput(ctx);
        QteManager.OnInput(ctx);
        return DefaultInputConsumption;
    }
    public override bool OnMinigameRNorthInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        OnGameInput(ctx);
        QteManager.OnInput(ctx);
        return DefaultInputConsumption;
    }
    public override bool OnMinigameREastInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        OnGameInput(ctx);
        QteManager.OnInput(ctx);
        return DefaultInputConsumption;
    }
    public override bool OnMinigameRWestInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        OnGameInput(ctx);
        QteManager.OnInput(ctx);
        return DefaultInputConsumption;
    }
}
