/*
 * Cycles the location's lights through a dark phase, a short lit grace phase and a lit phase that
 * arms the alarm, then starts again. The state and its timer are static, so a new or re-enabled
 * instance resumes the cycle where it stopped, while flicker_count restarts at 0 on each enable.
 * Update advances the timer only while Bonnie is not in the same room, chasing or searching,
 * Oswald is not hiding and no minigame is active.
 */
using LazyMagic.LazyClasses;
using UnityEngine;

public class PIZ_Night4_Flicker : MonoBehaviour
{
    [SerializeField]
    private FloatRange active_duration = new FloatRange(3f, 5f);

    [SerializeField]
    private FloatRange inactive_duration = new FloatRange(3f, 5f);

    [SerializeField]
    private float free_duration = 0.8f;

    [SerializeField]
    private PIZ_Night4_Alarm Alarm;

    /// <summary>
    /// Counts entries into the dark phase, including the first one from UNINIT; other scripts read
    /// it through FlickerCount.
    /// </summary>
    public int flicker_count = 0;

    public static bool hasReferenceID => referenceID != null;

    private enum State
    {
        UNINIT,
        INACTIVE,
        ACTIVE_FREE,
        ACTIVE
    }

    private static Timer CurrentTimer = new Timer(0f, 1f, false);
    private static PIZ_Night4_Flicker.State CurrentState = PIZ_Night4_Flicker.State.UNINIT;

    public static PIZ_Night4_Flicker Instance;
    public static LocationManager referenceID;
    
    /// <summary>
    /// Reads the most recently enabled instance, and gives 0 when no instance has been enabled.
    /// </summary>
    public static int FlickerCount => Instance?.flicker_count ?? 0;
    public static bool IsActive =>  CurrentState == State.ACTIVE;
    public static bool IsInactive =>  CurrentState == State.INACTIVE;

    protected void OnEnable()
    {
        flicker_count = 0;

        Instance = this;

        // First time initalization
        if (CurrentState == State.UNINIT)
        {
            UpdateToNextState();
        }
        // If the timer has expired
        else if (CurrentTimer.isExpired)
        {
            // A timer that ran out while this was disabled advances the state right away.
            UpdateToNextState();
        }
        // Continue with current information
        else
        {
            // Otherwise only the alarm is set to match the resumed state.
            EvaluateArmedState();
        }
    }

    protected void Update()
    {
        if ((SingletonMB<BonnieController>.Instance && 
            (
                SingletonMB<BonnieController>.Instance.IsSameRoom || 
                SingletonMB<BonnieController>.Instance.IsChasingMode
                || SingletonMB<BonnieController>.Instance.IsSearchingMode
            )) || 
            (SingletonMB<GameManager>.Instance && SingletonMB<GameManager>.Instance.Oswald.IsHiding) ||
            BaseMinigame.ActiveMinigame != null)
        {
            // do nothing
        }
        else 
        {
            // A false return from Run moves the cycle to the next state.
            bool flag = CurrentTimer.Run();
            if (!flag)
            {
                UpdateToNextState();
            }
        }
    }

    /// <summary>
    /// With the default ranges, the phases run dark for 3–5 s, lit and unarmed for 0.8 s, then lit
    /// and armed for 3–5 s. UNINIT shares the ACTIVE case, so the first phase is dark.
    /// </summary>
    protected void UpdateToNextState()
    {
        // update state to next
        switch (CurrentState)
        {
            case State.INACTIVE:
            {
                // set on free state
                CurrentState = State.ACTIVE_FREE;
                CurrentTimer = new Timer(free_duration, 1f, false);
                break;
            }

            case State.ACTIVE_FREE:
            {
                // set alarm to take actions next state
                Alarm?.SetArmed();

                // set on state
                CurrentState = State.ACTIVE;
                CurrentTimer = new Timer(active_duration.Random(), 1f, false);
                break;
            }

            case State.UNINIT:
            case State.ACTIVE:
            {
                flicker_count++;

                // set to off state
                CurrentState = State.INACTIVE;
                CurrentTimer = new Timer(inactive_duration.Random(), 1f, false);
                break;
            }

        }

        // update lights to state
        EvaluateState();

        // update armed state
        EvaluateArmedState();
    }

    /// <summary>
    /// ACTIVE has no case, so the lights stay on from the ACTIVE_FREE phase.
    /// </summary>
    protected void EvaluateState()
    {
        switch (CurrentState)
        {
            case State.INACTIVE:
            {
                LocationManagerCommands.SetAllLights(false);
                break;
            }

            case State.ACTIVE_FREE:
            {
                LocationManagerCommands.SetAllLights(true);
                break;
            }
        }
    }

    /// <summary>
    /// The alarm stays unarmed during the grace phase, so moving right after the lights come back
    /// raises no alarm.
    /// </summary>
    protected void EvaluateArmedState()
    {
        switch (CurrentState)
        {
            case State.INACTIVE:
            case State.ACTIVE_FREE:
            {
                Alarm?.SetUnarmed();
                break;
            }

            case State.ACTIVE:
            {
                Alarm?.SetArmed();
                break;
            }
        }
    }

}
