/*
 * Settings control that steps a hint-rate index through five labelled choices, wrapping at both
 * ends, and shows the chosen label. It then broadcasts the new index through two static events;
 * HintTracker instances, this one included, subscribe to them in Start.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;


public class HintRate : HintTracker
{
    /// <summary>
    /// Labels line up with HintTracker.UpdateWaitTime: index 0 turns hints off, and index i&gt;0
    /// gives (5-i)*5 minutes.
    /// </summary>
    private readonly List<string> _timeHintRate = new List<string>
    {
        "None",
        "20 minutes",
        "15 minutes",
        "10 minutes (default)",
        "5 minutes"
    };
    public TextMeshProUGUI valueText;

    // Callbacks:
    public static event System.Action<int> OnHintRateChanged;

    public static event System.Action<bool> OnIsShowHintChanged;

    public void increaseHintRate()
    {
        // Mathf.Repeat wraps around: from 4, +1 gives 0, and from 0, -1 gives 4.
        index = (int)Mathf.Repeat(index + 1, _timeHintRate.Count);
        TimerChange(index);
    }

    public void decreaseHintRate()
    {
        index = (int)Mathf.Repeat(index - 1, _timeHintRate.Count);
        TimerChange(index);
    }

    private void TimerChange(int index)
    {
        HasAnyChanged = true;
        valueText.text = _timeHintRate[index];
        OnIsShowHintChanged?.Invoke(index > 0);
        OnHintRateChanged?.Invoke(index);
    }

    public override void Load()
    {
        base.Load();
        valueText.text = _timeHintRate[index];
    }
}
