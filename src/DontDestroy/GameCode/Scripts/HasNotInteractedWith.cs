/*
 * On enable, invokes an event only when the scene-plus-name key is missing from the save's
 * interacted-objects collection.
 */
using UnityEngine;
using UnityEngine.Events;

public class HasNotInteractedWith : MonoBehaviour
{
    [SerializeField]
    private UnityEvent HasNotInteracted;

    private void OnEnable()
    {
        if (!GameSave.Current.InteractedObjects.Contains(gameObject.scene.name + "/" + name))
        {
            HasNotInteracted?.Invoke();
        }
    }
}
