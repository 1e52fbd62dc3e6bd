/*
 * Checks whether the scene-plus-name key is in the save's interacted-objects collection and, on
 * enable, invokes HasInteracted or HasNotInteracted to match. SetInteract adds or removes the key,
 * and ToggleInteract flips it. Each change fires InteractedEvent or NotInteractedEvent and records
 * additions with QuestObjectiveExporter.
 */
using UnityEngine;
using UnityEngine.Events;

public class HasInteractedWith : MonoBehaviour
{
    [SerializeField]
    private bool autoDisable;
    [SerializeField]
    private UnityEvent HasInteracted;
    [SerializeField]
    private UnityEvent HasNotInteracted;

    [SerializeField]
    private bool toggleInteractEvents;
    [SerializeField]
    private UnityEvent InteractedEvent;
    [SerializeField]
    private UnityEvent NotInteractedEvent;

    private string Identifier
    {
        get
        {
            return gameObject.scene.name + "/" + name;
        }
    }

    private void OnEnable()
    {
        if(GameSave.Current.InteractedObjects.Contains(Identifier))
        {
            HasInteracted?.Invoke();
        }
        else
        {
            HasNotInteracted?.Invoke();
        }
        // With autoDisable, the check runs once per enable.
        enabled = !autoDisable;
    }

    public void ToggleInteract()
    {
        SetInteract(!GameSave.Current.InteractedObjects.Contains(Identifier));
    }

    public void SetInteract(bool flag)
    {
        if(flag)
        {
            GameSave.Current.InteractedObjects.Add(Identifier);
            QuestObjectiveExporter.TryAddToList(JumpStateDebug.PopulateType.InteractedObjects, Identifier);
            InteractedEvent?.Invoke();
        }
        else
        {
            GameSave.Current.InteractedObjects.Remove(Identifier);
            NotInteractedEvent?.Invoke();
        }
    }
}
