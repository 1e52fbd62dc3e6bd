/*
 * Connects the static breathing events and singletons to inspector-wired calls. It relays each
 * hold-breath event to its own UnityEvent, and it exposes methods that toggle the breathing icon
 * or remove the breathing system.
 */
using UnityEngine;

public class BreathingCommands : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent OnHoldBreath;

    void Awake()
    {
        // The listener is added in Awake and removed in OnDestroy, so the relay lasts for the
        // object's lifetime and not only while it is enabled.
        BreathingSystem.OnHoldBreath.AddListener(InvokeHoldBreath);
    }

    void InvokeHoldBreath()
    {
        Log.Error("Holding breath");
        OnHoldBreath?.Invoke();
    }

    void OnDestroy()
    {
        BreathingSystem.OnHoldBreath.RemoveListener(InvokeHoldBreath);
    }

    public void SetIconIndicatorVisible(bool flag)
    {
        SingletonMB<GameManager>.Instance?.BreathingIconIndicator.SetActive(flag);
        BreathingSystem.showBreathingIcon = flag;
    }

    public void EndOverworldMinigame()
    {
        if (SingletonMB<BreathingSystem>.Instance)
        {
            SingletonMB<GameManager>.Instance?.BreathingIconIndicator.SetActive(false);
            // This destroys only the BreathingSystem component, not its GameObject. The
            // component's OnDestroy then clears the static hold and release listeners.
            Destroy(SingletonMB<BreathingSystem>.Instance);
        }
    }

    [System.Obsolete("No good reason to disable the system now")]
    public void SetAllowBreathing(bool flag)
    {
        if (SingletonMB<BreathingSystem>.Instance)
        {
            SingletonMB<BreathingSystem>.Instance.isBreathingAllowed = flag;
        }
    }
}
