/*
 * Runs one timed button prompt. When enabled, it queues itself with QuickTimeController and judges
 * the presses passed to ValidateInput. It resolves in Update by firing OnSuccess or OnFailure,
 * then OnConsumed, then dequeuing and disabling itself. Resolution comes when the duration timer
 * stops running or, in single-press mode, as soon as the controller's active smash event is
 * acceptable. A spawner can reconfigure the prompt through Initialize, which copies the duration
 * and button, hooks OnConsumed back to the spawner and rebuilds the timer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using System.Linq;
public class AutoQuickTimeEvent : MonoBehaviour, IQuickTimeHandle
{
    [SerializeField] private bool IsSmashType;
    [SerializeField] private InputActionAsset AssetReference;
    [SerializeField] private bool disregardFailure = false;
    [SerializeField] private bool timerControlledByAnimator;
    [SerializeField] private bool m_useCustom = false;
    [SerializeField] private GameInput.KeyMap m_action;
    [SerializeField] private ConvertStringInputScript m_graphicTest;
    [SerializeField] private float duration = 1f;
    [SerializeField] private bool useUnscaled = true;
    [SerializeField] private Transform m_graphicDurationBarTest;
    [SerializeField] private bool m_controlDurationBar = true;
    [SerializeField] private GameObject MoveBackEvent;

    Vector3 savedScale;
    public string ActionString => m_action.ToString();

    bool IsButonInputExplicit;
    AutoQuickTimeEventSpawner.SingleExlicitInfo[] ButtonExplicitInfo;


    [FormerlySerializedAs("OnQTESuccess")]
    public UnityEvent OnSuccess;

    [FormerlySerializedAs("OnQTEFailure")]
    public UnityEvent OnFailure;

    [FormerlySerializedAs("OnQTEFailure")]
    public UnityEvent OnPressed;


    public UnityEvent OnConsumed;

    public bool IsExpired => durationTimer.elapsedSeconds >= durationTimer.maxSeconds;


    LazyMagic.LazyClasses.Timer durationTimer;
    LazyMagic.LazyClasses.Timer graphicTest;


    bool success = false;
    private void Awake()
    {
        // This timer is replaced whenever Initialize runs; only here does
        // timerControlledByAnimator choose the 0-or-1 second argument.
        durationTimer = new(duration, timerControlledByAnimator ? 0 : 1, useUnscaled);
        // Spans 1 with 1/duration as its second argument, for example 0.5 for a 2-second prompt.
        graphicTest = new(1, 1 / duration, useUnscaled);
    }

    public void Initialize(AutoQuickTimeEventSpawner spawner, GameInput.KeyMap button, bool isSmashType = false, bool spawnedBy3D = true)
    {
        // override all traits provided by the spawner
        if (spawner)
        {
            duration = spawner.GetQTEDuration;
            m_action = button;
            m_graphicTest.SetTargetInput(m_action);

            // trigger logic based on whether or not we are smash type
            if (spawner.IsSmash)
            {
                // Each lambda reads success when OnConsumed fires, not when it is added, so the
                // spawner gets the final result. Each Initialize call adds another listener.
                OnConsumed.AddListener(() =>
                {
                    spawner?.ConsumedSmash();
                });
            }
            else
            {
                OnConsumed.AddListener(() =>
                {
                    spawner?.ConsumedLinear(success);
                });
            }

            // we are a smash type so alter traits
            if (isSmashType)
            {
                // The isSmashType argument, not spawner.IsSmash, decides whether the smash
                // duration applies.
                duration = spawner.SmashDat.duration;
            }

            else if (spawner.IsSingleExplicit)
            {
                IsButonInputExplicit = true;
                ButtonExplicitInfo = spawner.GetExplicitButtonInfos;
                m_graphicTest.SetTargetInputOverrides(ButtonExplicitInfo);
            }

            m_graphicTest.Parse();
        }

        IsSmashType = isSmashType;
        success = false;

        bool isSinglePressQTE = QTEModeLoader.Instance.IsSinglePressMode();
        // Rebuilt after all the overrides, so it uses the final duration. Smash and single-press
        // prompts get 0 as the second argument, and all others get 1.
        durationTimer = new(duration, (IsSmashType || isSinglePressQTE) ? 0 : 1, useUnscaled);
    }

    private void OnEnable()
    {
        QuickTimeController.QueueQTE(this);
    }

    private void Update()
    {
        // Resolves with whatever success ValidateInput last recorded; success is still false if no
        // accepted press came.
        if (QTEModeLoader.Instance.IsSinglePressMode() && SingletonMB<QuickTimeController>.Instance.ActiveQTESmash?.IsAcceptable == true)
        {
            if (success)
            {
                OnSuccess?.Invoke();
            }
            else
            {
                OnFailure?.Invoke();
            }

            OnConsumed?.Invoke();
            QuickTimeController.DequeueQTE(this);

            MoveBackEvent?.SetActive(true);
            enabled = false;
            Debug.Log("QTE SINGLEPRESSED ACCETABLE");
            return;
        }

        if (durationTimer != null)
        {
            if (!durationTimer.Run())
            {
                if (success)
                {
                    OnSuccess?.Invoke();
                }
                else
                {
                    OnFailure?.Invoke();
                }

                // OnConsumed runs after the success or failure event and before dequeuing, so the
                // spawner callback sees the final result.
                OnConsumed?.Invoke();
                QuickTimeController.DequeueQTE(this);
                MoveBackEvent?.SetActive(true);
                enabled = false;
            }
        }
    }
    public void Destroy()
    {
        UnityEngineExtensions.Destroy(gameObject);
    }

    public void Destroy(float delay)
    {
        UnityEngineExtensions.Destroy(gameObject, delay);
    }

    public void ExpireTimer()
    {
        // Smash prompts ignore this and need ExpireTimerForced.
        if (!IsSmashType)
            durationTimer.Expire();
    }
    public void ExpireTimerForced()
    {
        durationTimer.Expire();
    }

    public bool ValidateInput(InputAction inputAction)
    {
        if (!gameObject.activeSelf)
        {
            return false;
        }

        string currString = inputAction.GetBindingDisplayString(UnityEngine.InputSystem.InputBinding.DisplayStringOptions.DontIncludeInteractions, GameInput.CurrentControlScheme);
        InputAction tempActn = null;
        string currBindingDigit = string.Empty;

        if (IsButonInputExplicit)
        {
            InputActionAsset targetAsset = AssetReference;
            var currScheme = ButtonExplicitInfo.Where(binfo => binfo.AssociatedScheme == GameInput.CurrentControlScheme).FirstOrDefault();
            tempActn = targetAsset.FindAction(currScheme.Button.ToString());
            currBindingDigit = tempActn.GetBindingDisplayString(UnityEngine.InputSystem.InputBinding.DisplayStringOptions.DontIncludeInteractions, GameInput.CurrentControlScheme);
        }
        else
        {
            tempActn = AssetReference.FindAction(ActionString);
            currBindingDigit = tempActn.GetBindingDisplayString(UnityEngine.InputSystem.InputBinding.DisplayStringOptions.DontIncludeInteractions, GameInput.CurrentControlScheme);

        }


        // A different action showing the same binding text as the expected one is ignored rather
        // than judged wrong. For example, if two actions both display the same key, pressing the
        // unexpected one returns false and leaves success unchanged.
        if (tempActn.name.ToLower() != inputAction.name.ToLower()
            &&
            currBindingDigit == currString)
        {
            return false;
        }
        else
        {
            success = tempActn.name.ToLower() == inputAction.name.ToLower();
        }

        // During an active smash event, a correct press fires OnPressed, starts a 0.5-second
        // TimerMonoScript if one is present and adds 1 to the smash count. Wrong presses are
        // accepted but do nothing. Without an active event, the linear rule below applies.
        if (IsSmashType)
        {
            if (SingletonMB<QuickTimeController>.Instance?.HasActiveSmashEvent ?? false)
            {
                if (success)
                {
                    OnPressed?.Invoke();

                    GetComponent<TimerMonoScript>()?.StartTimer(0.5f);

                    SingletonMB<QuickTimeController>.Instance?.ActiveQTESmash?.Increment(1f);
                }
                return true;
            }
        }

        // A correct press, or a wrong one when disregardFailure is false, fires OnPressed and
        // expires both timers. With disregardFailure true, a wrong press just returns false.
        if (success || !disregardFailure)
        {
            OnPressed?.Invoke();
            durationTimer.Expire();
            graphicTest.Expire();
        }
        return success;
    }
}
