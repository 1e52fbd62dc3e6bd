/*
 * Routes input actions to a set of MinigameQTE prompts and reports failures. OnInput ignores
 * presses while deactivated, outside the started phase or within the cooldown after a failure. It
 * then offers the action name to every prompt. If none matches, it records the failure time,
 * raises OnFailed when a prompt was active or loseOnMisinputOnEmpty is set, and tells each prompt
 * it was misinput. Timeouts reach the manager through the static MinigameQTE.OnMissed event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using static GameInput;

public class MinigameQteManager : MonoBehaviour
{
    [SerializeField]
    private KeyMap[] InputOptions;

    [SerializeField]
    private bool isDeactivated;

    /// <summary>
    /// For example, with a cooldown of 0.5, after a failure at time 10 presses before 10.5 are
    /// ignored.
    /// </summary>
    [SerializeField]
    private float failureCooldown;

    [SerializeField]
    private float failureTime;

    [SerializeField]
    private MinigameQTE[] QTEs;

    public System.Action OnFailed;
    public UnityEvent OnFailedUnityEvent;

    public void Deactivate()
    {
        isDeactivated = true;
    }

    public void OnInput(InputAction.CallbackContext ctx)
    {
        if (isDeactivated)
        {
            return;
        }

        // Only the started phase counts, so one press is evaluated once, not again on performed or
        // canceled.
        if (!ctx.started)
        {
            return;
        }

        if (Time.time - failureTime < failureCooldown)
        {
            return;
        }

        string action = ctx.action.name;

        bool successful = false;
        bool wasActive = false;

        foreach (MinigameQTE qte in QTEs)
        {
            // Every prompt is evaluated, not just the first match, so one press can satisfy
            // several prompts waiting for the same key.
            bool success = qte.Evaluate(action);
            if (success)
            {
                successful = success;
            }

            bool active = qte.isActive();
            if (active)
            {
                wasActive = active;
            }
        }

        if (!successful)
        {
            failureTime = Time.time;

            if (loseOnMisinputOnEmpty || wasActive)
            {
                OnFailed?.Invoke();
                OnFailedUnityEvent?.Invoke();
            }

            foreach (MinigameQTE qte in QTEs)
            {
                // Prompts that are not waiting return early from Misinput, so only waiting prompts
                // react.
                qte.Misinput();
            }
        }
    }

    public bool OnAutoInput(string actionName)
    {
        // Auto input only reports whether any prompt matched. It never records a failure or
        // triggers misinput feedback.
        bool result = false;
        foreach (MinigameQTE qte in QTEs)
        {
            bool success = qte.Evaluate(actionName);
            if (success)
            {
                result = success;
            }
        }

        return result;
    }

    [SerializeField]
    private bool loseOnMisinputOnEmpty = true;

    private void Awake()
    {
        MinigameQTE.OnMissed += ListenQteMiss;
    }

    private void OnDestroy()
    {
        MinigameQTE.OnMissed -= ListenQteMiss;
    }

    private void ListenQteMiss()
    {
        // The event is static, so a timeout from any MinigameQTE instance raises this manager's
        // failure unless it is deactivated.
        if (isDeactivated)
        {
            return;
        }

        OnFailed?.Invoke();
        OnFailedUnityEvent?.Invoke();
    }

    //Play one, return manipulation instance
    public MinigameQTE PlayQTE(int index, KeyMap key, float seconds)
    {
        MinigameQTE target = QTEs[index];
        // Activation precedes Begin so the prompt's coroutines can start on an active object.
        target.gameObject.SetActive(true);
        target.Begin(key, seconds);
        return target;
    }

    public void HideAll()
    {
        foreach (var qte in QTEs)
        {
            qte.gameObject.SetActive(false);
        }
    }

    private KeyMap ChooseTarget()
    {
        // A null option list falls back to Move. Otherwise the target is a uniform pick across the
        // options.
        if (InputOptions == null)
        {
            return KeyMap.Move;
        }

        return InputOptions[Random.Range(0, InputOptions.Length)];
    }
}
