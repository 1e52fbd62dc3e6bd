/*
 * Runs interaction lists when a collider on a layer in layerMask enters or leaves this object's
 * trigger, handling both 3D and 2D physics messages. Each event runs only the first fulfilled
 * interaction of its list. Every frame it also turns the listed GameObjects on if any enter or
 * exit interaction is currently available, and off otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InteractionTrigger : MonoBehaviour
{
    /// <summary>
    /// The default mask selects layer 17 only.
    /// </summary>
    [SerializeField] protected LayerMask layerMask = 1 << 17;

    [SerializeField] protected List<GameObject> disableIfNoInteractions;
    [SerializeField] protected List<Interaction> onTriggerEnterInteractions;
    [SerializeField] protected List<Interaction> onTriggerExitInteractions;

    private void Update()
    {
        // Reads Conditions directly; an interaction with an empty Conditions list counts as
        // available because All is true on empty. A null list counts as false.
        bool active = onTriggerEnterInteractions?.Any(i => i.Conditions.All(c => c.Fulfilled)) == true
            || onTriggerExitInteractions?.Any(i => i.Conditions.All(c => c.Fulfilled)) == true;
        
        disableIfNoInteractions?.ForEach(go => go.SetActive(active));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (layerMask.Includes(other.gameObject.layer))
        {
            onTriggerEnterInteractions?.ExecuteFirstFulfilled();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (layerMask.Includes(other.gameObject.layer))
        {
            onTriggerEnterInteractions?.ExecuteFirstFulfilled();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (layerMask.Includes(other.gameObject.layer))
        {
            onTriggerExitInteractions?.ExecuteFirstFulfilled();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (layerMask.Includes(other.gameObject.layer))
        {
            onTriggerExitInteractions?.ExecuteFirstFulfilled();
        }
    }
}
