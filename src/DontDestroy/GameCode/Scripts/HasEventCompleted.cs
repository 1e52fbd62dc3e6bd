/*
 * Keeps a flag for an event, keyed by scene name plus object name, in the save's completed-events
 * collection, and invokes one of two UnityEvents depending on that flag. On enable it can first
 * mark itself completed, then fires the matching event and can disable itself. TriggerCheck
 * repeats the check on demand. Setting the flag adds or removes the key, and a completion is also
 * passed to QuestObjectiveExporter.
 */
using UnityEngine;
using UnityEngine.Events;

public class HasEventCompleted : MonoBehaviour
{
    [SerializeField]
    private bool autoDisable;
    [SerializeField]
    private bool autoComplete;
    [SerializeField]
    private UnityEvent EventCompleted;
    [SerializeField]
    private UnityEvent EventNotCompleted;

    private string Identifier
    {
        get
        {
            // For example "Level1/Door"; objects with the same name in the same scene share one
            // flag.
            return gameObject.scene.name + "/" + name;
        }
    }

    private bool IsEventCompleted
    {
        get
        {
            return GameSave.Current.EventsCompleted.Contains(Identifier);
        }
        set
        {
            if (value)
            {
                GameSave.Current.EventsCompleted.Add(Identifier);
                QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.EventsCompleted, Identifier);
            }
            else
            {
                GameSave.Current.EventsCompleted.Remove(Identifier);
            }
        }
    }


    private void OnEnable()
    {
        if(autoComplete)
        {
            // Runs before the check, so with autoComplete on, EventCompleted is always the event
            // fired here.
            SetEventCompleted(true);
        }
        if(IsEventCompleted)
        {
            EventCompleted?.Invoke();
        }
        else
        {
            EventNotCompleted?.Invoke();
        }
        // The component disables itself after firing; enabling it again repeats the whole check.
        enabled = !autoDisable;
    }

    public void TriggerCheck()
    {
        if(IsEventCompleted)
        {
            EventCompleted?.Invoke();
        }
        else
        {
            EventNotCompleted?.Invoke();
        }
    }

    public void ToggleComplete()
    {
        IsEventCompleted = !IsEventCompleted;
    }
    public void SetEventCompleted(bool flag)
    {
        IsEventCompleted = flag;
    }
}
