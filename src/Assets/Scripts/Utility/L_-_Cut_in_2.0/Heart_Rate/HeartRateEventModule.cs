/*
 * Lets another component add or remove one heart-rate event flag by its name, for example from a
 * UnityEvent, by turning the name into the byte id that HeartRateSystem uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeartRateEventModule : MonoBehaviour
{
    string[] EventNames => HeartRateSystem.HeartRateActionTypeNames;

    public void AddEvent()
    {
        List<string> LookUpTble = new(EventNames);
        // The position in the combined name list equals the event's byte id. The enums run 0–4,
        // 5–10 and 11 and are concatenated in that order, so "ChicaAlarm" sits at index 5. An
        // unknown name gives -1 and nothing changes.
        var index = LookUpTble.IndexOf(SelectedEvent);
        if (index >= 0)
        {
            HeartRateSystem.AddActiveType((byte)index);
        }
    }

    public void RemoveEvent()
    {
        List<string> LookUpTble = new(EventNames);
        var index = LookUpTble.IndexOf(SelectedEvent);
        if (index >= 0)
        {
            HeartRateSystem.RemoveActiveType((byte)index);
        }
    }

    public string SelectedEvent = HeartRateSystem.HeartRateActionTypeNames[0];
}
