/*
 * Scene singleton that holds the generator's power state and a trip timer. When the timer runs
 * out, the generator shuts down. Start takes the night's duration from GeneratorSettings, then
 * overrides power and timer state with any values saved under the night's prefix. Update advances
 * the timer only while the player can act. A trip calls DoGeneratorShutdown, which raises the trip
 * count and so lengthens the next timer. Both power changes fire UnityEvents, every registered
 * GeneratorInterface handler and the C# Actions. They also write the state back to GameSave and
 * revalidate the visible room's light.
 */
using System;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;
using RenveDor.Localization;
public class GeneratorSystem : SingletonMB<GeneratorSystem>
{
    /// <summary>
    /// Seconds added to the timer for each trip after the first.
    /// </summary>
    float TimerTripDuration = 120;

    public bool m_IsActive;
    Timer TripTimer;
    public ZALRIVAN.PlayableLocation AssignedLocation;
    float TimerBaseDuration;

    bool Tripped;
    bool ProcessedTrip;
    public bool IsReady;

    public UnityEvent OnGeneratorPowered;
    public UnityEvent OnGeneratorAutoPowered;
    public UnityEvent OnGeneratorShutdown;

    public Action OnGeneratorOn;
    public Action OnGeneratorOff;

    public static bool showDebug = false;
    /// <summary>
    /// Reads as powered when no instance exists.
    /// </summary>
    public static bool IsActive { get => Instance?.m_IsActive ?? true; }
    /// <summary>
    /// With no timer, elapsed equals max, and both are 0 when there is no instance.
    /// </summary>
    public static float TripElapsed { get => Instance?.TripTimer?.elapsedSeconds ?? TripMaxElapsed; }
    public static float TripMaxElapsed { get => Instance?.TripTimer?.maxSeconds ?? 0.0f; }
    public static float TimeScale = 1.0f;

    public int GeneratorTrips
    {
        get => GameSave.Current.GeneratorTrips;
        set => GameSave.Current.GeneratorTrips = value;
    }

    float CalculatedTripTimer
    {
        // Trips 0 and 1 both give the base duration. With base 300 and 3 trips, the timer is 300 +
        // (3 - 1) * 120 = 540 seconds.
        get => 
            GeneratorTrips == 0 ? TimerBaseDuration : TimerBaseDuration + ((GeneratorTrips - 1) * TimerTripDuration);
    }

    private void Start()
    {
        m_IsActive = true;
        TripTimer = null;
        // If the lookup fails, the base duration stays 0 and no timer is made. Without
        // tick-at-start, the timer stays null until RunFirstTime or RunAndTripFirstTime creates
        // one.
        if (LocationManager.Instance && GeneratorSettings.Instance.TryGetSetting(LocationManager.LoadedNightConfig.prefixData, AssignedLocation, out var Setting))
        {
            TimerBaseDuration = Setting.Item2;
            if (Setting.Item1)
            {
                TripTimer = new Timer(CalculatedTripTimer, TimeScale, false);
                TripTimer.ResetAndSimulateRun();
            }
            else
            {
                TripTimer = null;
            }
        }

        // Saved state replaces whatever the settings produced. A saved max of 0 keeps the timer
        // from settings.
        if (GameSave.Current.TryGetGeneratorSaveState(LocationManager.LoadedNightConfig.prefixData, out GameSave.GeneratorSaveState saveState))
        {
            
            m_IsActive = saveState.IsActive;
            if (saveState.TripMaxElapsed > 0.0f)
            {
                TripTimer = new Timer(saveState.TripMaxElapsed, 1.0f, false);
                TripTimer.ResetAndSimulateRun();
                // A timer that had already run out is restored as expired. ProcessedTrip is set so
                // Update does not shut the generator down a second time for the same trip.
                if (saveState.TripElapsed >= saveState.TripMaxElapsed)
                {
                    Tripped = false;
                    ProcessedTrip = true;
                    TripTimer.Expire();
                }
                else
                {
                    TripTimer.SetElapsed(saveState.TripElapsed);
                }
            }
        }
        // Set only after loading, so readers can tell when the state above is final.
        IsReady = true;
    }

    /// <summary>
    /// Starts the timer only when powered and no timer exists yet. Returns whether it started.
    /// </summary>
    public bool RunFirstTime()
    {
        if (IsActive && TripTimer == null)
        {
            TripTimer = new Timer(CalculatedTripTimer, 1.0f, false);
            TripTimer.ResetAndSimulateRun();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same as RunFirstTime, but the new timer starts with elapsed at its maximum. It is skipped
    /// when the computed duration is 0.
    /// </summary>
    public bool RunAndTripFirstTime()
    {
        if (IsActive && TripTimer == null && CalculatedTripTimer != 0)
        {
            TripTimer = new Timer(CalculatedTripTimer, 1.0f, false);
            TripTimer.ResetAndSimulateRun();
            TripTimer.SetElapsed(TripTimer.maxSeconds);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Forces the running timer to expire early. Does nothing when unpowered or when no timer is
    /// running.
    /// </summary>
    public void Trip() 
    { 
        if(IsActive)
            if (TripTimer != null && TripTimer.isRunning)
                TripTimer.Expire();
    }


    private void Update()
    {
        // The timer advances only when a GeneratorCanTrip exists and is not halted, Oswald is
        // active, and the text box is out of view. Without a GeneratorCanTrip in the scene, the
        // generator never trips.
        if (TripTimer != null && SingletonMB<GeneratorCanTrip>.Instance && !SingletonMB<GeneratorCanTrip>.Instance.HaltTimer && GameManager.Instance.Oswald && GameManager.Instance.Oswald.isActiveAndEnabled && !SingletonMB<TextBox>.Instance.IsInView)
        {
            // Reapplied every frame so changes to the static TimeScale take effect on the live
            // timer.
            TripTimer.SetSpeed(TimeScale);
            if (TripTimer.isRunning)
                if (!TripTimer.Run())
                    Tripped = true;
            // ProcessedTrip limits shutdown to once per trip until DoGeneratorPowered clears it.
            if (Tripped && !ProcessedTrip)
            {
                Tripped = false;
                ProcessedTrip = true;
                DoGeneratorShutdown();
            }
            if (showDebug)
                DebugTextOverlay.ShowTextL(new string[]
                {
                    $"=====GENERATOR======",
                    $"Number of Trips: {GeneratorTrips}",
                    $"Timer: {TripTimer.timeRemaining}",
                }, Color.white);
        }
    }

    public void DoGeneratorPowered()
    {
        // Ignored when already powered, so repeated calls do not refire events.
        if (IsActive)
            return;

        OnGeneratorPowered?.Invoke();
        // The auto-powered event fires in addition to OnGeneratorPowered, and only when a
        // CinematicsController is present.
        if(CinematicsController.Instance)
            OnGeneratorAutoPowered?.Invoke();

        // Handlers run before m_IsActive is set, so during these calls IsActive still reads false.
        for (int i = 0; i < GeneratorInterface.ActiveEventHandlers.Count; i++)
            GeneratorInterface.ActiveEventHandlers[i].OnGeneratorPowered?.Invoke();

        Tripped = ProcessedTrip = false;
        m_IsActive = true;
        // The timer restarts only if one already existed, so a night without a timer stays without
        // one. The new duration includes the trips counted so far.
        if (TripTimer != null)
        {
            TripTimer = new Timer(CalculatedTripTimer, 1.0f, false);
            TripTimer.ResetAndSimulateRun();
        }
        // The saved elapsed and max come from the fresh timer, or are both 0 when there is none.
        GameSave.Current.SetGeneratorState(LocationManager.LoadedNightConfig.prefixData, m_IsActive, TripElapsed, TripMaxElapsed);
        SingletonMB<LocationManager>.Instance?.VisibleRoom?.ValidateLight();
        OnGeneratorOn?.Invoke();
    }

    public void DoGeneratorShutdown()
    {
        if (!IsActive)
            return;

        // Incremented before anything else, so the next power-on builds a longer timer.
        GeneratorTrips++;
        OnGeneratorShutdown?.Invoke();

        // As with powering, handlers run while IsActive still reads true.
        for (int i = 0; i < GeneratorInterface.ActiveEventHandlers.Count; i++)
            GeneratorInterface.ActiveEventHandlers[i].OnGeneratorShutdown?.Invoke();

        m_IsActive = false;
        GameSave.Current.SetGeneratorState(LocationManager.LoadedNightConfig.prefixData, m_IsActive, TripElapsed, TripMaxElapsed);
        SingletonMB<LocationManager>.Instance?.VisibleRoom?.ValidateLight();
        OnGeneratorOff?.Invoke();
    }
    /// <summary>
    /// Fires only the UnityEvent. State, the save and registered handlers are left untouched.
    /// </summary>
    public void FakeGeneratorShutDown()
    {
        OnGeneratorShutdown?.Invoke();
    }
    /// <summary>
    /// Fires only the auto-powered UnityEvent, with no state change.
    /// </summary>
    public void FakeGeneratorPowered()
    {
        OnGeneratorAutoPowered?.Invoke();
    }
}
