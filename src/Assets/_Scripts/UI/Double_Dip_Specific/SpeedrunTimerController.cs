/*
 * Forwards UI calls to SpeedrunTimerMB.Instance and shows the localized name of the current
 * display mode. Its UnityEvents mirror the enable, disable, start and destroy callbacks. The label
 * refreshes on enable, on start, on language change and on each mode toggle. HasAnyChanged records
 * whether the mode was toggled since the last ToDefault.
 */
using UnityEngine;
using UnityEngine.Events;

using RenveDor.Localization;
using UnityEngine.UI;
using TMPro;

public class SpeedrunTimerController : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI speedRunTimerText;
    public UnityEvent onEnable;
    public UnityEvent onDisable;
    public UnityEvent onStart;
    public UnityEvent onDestroy;
    public bool HasAnyChanged { get; set; } = false;

    private void OnEnable()
    {
        UpdateText();
        onEnable?.Invoke();
        LocalizationManager.LANGUAGE_CHANGED_EVENT += UpdateText;
    }
    private void OnDisable()
    {
        onDisable?.Invoke();
        LocalizationManager.LANGUAGE_CHANGED_EVENT -= UpdateText;
    }
    void Start()
    {
        onStart?.Invoke();
        UpdateText();
    }

    void OnDestroy()
    {
        onDestroy?.Invoke();
    }

    public void StartTimer()
    {
        SpeedrunTimerMB.Instance.StartTimer();
    }

    public void Checkpoint(string levelName)
    {
        SpeedrunTimerMB.Instance.Checkpoint(levelName);
    }

    public void Pause()
    {
        SpeedrunTimerMB.Instance.Pause();
    }

    public void Continue()
    {
        SpeedrunTimerMB.Instance.Continue();
    }

    public void ResetTimer()
    {
        SpeedrunTimerMB.Instance.ResetTimer();
    }

    public void Display(bool flag)
    {
        // Only refreshes the label. SetDisplay is the method that passes a flag to the timer.
        UpdateText();
    }

    public void SetDisplay(bool flag)
    {
        SpeedrunTimerMB.Instance.Display(flag);
    }

    public void ToggleDisplay(int direction) {
        // direction is added to the mode index, which wraps around as ChangeTimerDisplayMode does.
        SpeedrunTimerMB.Instance.ChangeTimerDisplayMode(direction);
        HasAnyChanged = true;
        UpdateText();
    }

    public void ToDefault() {
        HasAnyChanged = false;
		Display(false);
        SpeedrunTimerMB.Instance.ToDefault();
    }

    private void UpdateText() {
        if(speedRunTimerText != null) {
            // The mode name, such as Off, On or Simplified, is used as the localization key.
            speedRunTimerText.text = LocalizationManager.Get(SpeedrunTimerMB.Instance.CurrentDisplayModeName);
        }
    }
}
