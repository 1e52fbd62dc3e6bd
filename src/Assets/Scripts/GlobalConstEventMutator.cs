/*
 * Writes "true" or "false" under the configured key in the global save, marking that event as
 * completed or not.
 */
using UnityEngine;

public class GlobalConstEventMutator : MonoBehaviour
{
    public string eventString;

    public void SetEventCompleted()
    {
        GlobalSave.Current.SetString(eventString, "true");
    }

    public void SetEventNotCompleted()
    {
        GlobalSave.Current.SetString(eventString, "false");
    }
}
