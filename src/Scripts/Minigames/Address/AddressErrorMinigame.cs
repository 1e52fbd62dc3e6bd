/*
 * A timed minigame in which directional inputs raise inspector events that edit a set of texts; it
 * is won once every text equals its goal string. Enabling it disables BonnieController and hides
 * Oswald, SpringBonnie and the HUD. Start builds the task identifier, creates the timer and hooks
 * each direction event to the goal check. A win records the task, queues a cinematic and ends the
 * minigame, while the timer failing while input is still allowed triggers failure once.
 */
using LazyMagic.LazyClasses;
using LazyMagic.LazyHelpers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AudioSource))]
public class AddressErrorMinigame : BaseMinigame
{
    bool allowInput;

    Timer timer;
    [SerializeField] TMP_Text[] TextReference;
    [SerializeField] string[] GoalReference;

    [SerializeField] UnityEvent OnDPadUpEvent;
    [SerializeField] UnityEvent OnDPadDownEvent;
    [SerializeField] UnityEvent OnDPadLeftEvent;
    [SerializeField] UnityEvent OnDPadRightEvent;
    [SerializeField] UnityEvent OnFailedEvent;

    public override int Priority { get { return 9000; } }

    public override bool DefaultInputConsumption { get { return true; } }

    protected override void OnEnable()
    {
        base.OnEnable();

        if(SingletonMB<GameManager>.Instance)
        {
            if (SingletonMB<BonnieController>.Instance)
                SingletonMB<BonnieController>.Instance.enabled = false;
            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.DisableHUD();
        }
    }

    protected virtual void Start()
    {
        // In debug mode EVENT_IDENTIFIER keeps its existing value and is not built from the
        // location prefix.
        if (!IsDebugMode)
            EVENT_IDENTIFIER = StringHelperMethods.Combine(SingletonMB<LocationManager>.Instance.LocationPrefix, "Event_AddressErrorMinigame", '_');

        allowInput = true;

        timer = new Timer(30, 1);

        // The goal check runs on every direction input, in addition to any listeners set in the
        // inspector.
        OnDPadUpEvent.AddListener(CheckForGoalReached);
        OnDPadDownEvent.AddListener(CheckForGoalReached);
        OnDPadLeftEvent.AddListener(CheckForGoalReached);
        OnDPadRightEvent.AddListener(CheckForGoalReached);
    }

    protected virtual void MinigameSuccess()
    {
        GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER);

        QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.TasksCompleted, EVENT_IDENTIFIER);
    }

    protected virtual void MinigameFailure()
    {
    }

    public override bool OnMinigameLNorthInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        if (ctx.started && allowInput)
        {
            OnDPadUpEvent?.Invoke();
        }

        // The input is consumed whether or not it acted, because DefaultInputConsumption is always
        // true.
        return DefaultInputConsumption;
    }
    public override bool OnMinigameLSouthInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        if (ctx.started && allowInput)
        {
            OnDPadDownEvent?.Invoke();
            
        }

        return DefaultInputConsumption;
    }
    public override bool OnMinigameLEastInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        if (ctx.started && allowInput)
        {
            OnDPadLeftEvent?.Invoke();
        }

        return DefaultInputConsumption;
    }

    public override bool OnMinigameLWestInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        if (ctx.started && allowInput)
        {
            OnDPadRightEvent?.Invoke();
        }

        return DefaultInputConsumption;
    }

    private void Update()
    {
        // The allowInput guard makes the failure fire only once and never after a win.
        if(!timer.Run() && allowInput)
        {
            allowInput = false; ;
            MinigameFailure();
            OnFailedEvent?.Invoke();
        }
    }

    public void End()
    {
        base.EndMinigame();
    }

    /// <summary>
    /// The check runs 0.3 seconds after the input and reads the texts as they are at that moment.
    /// GoalReference needs at least as many entries as TextReference, and an empty TextReference
    /// counts as solved.
    /// </summary>
    public void CheckForGoalReached()
    {
        this.InvokeDelayed(0.3f, () =>
        {
            bool success = true;
            for (int i = 0; i < TextReference.Length; ++i)
            {
                if (TextReference[i].text != GoalReference[i])
                {
                    success = false;
                    break;
                }
            }
            if (success)
            {
                //Pass on information
                allowInput = false;
                // Input was turned off just above, which also keeps Update from reporting a
                // failure after this win.
                QueuedCinematics = "Minigame_Shmup";
                MinigameSuccess();
                EndMinigame();
            }
        });
    }

    public void Expire()
    {
        // Uses a null-conditional call because the timer exists only after Start.
        timer?.Expire();
    }
}
