using UnityEngine;

/// <summary>
/// Counts picked-up children inside this trigger and reports them to the manager through
/// ChildInRange. A child that enters before being picked up is held until it is picked up, so the
/// +1 and -1 calls stay paired.
/// </summary>
public class SaveThem_Enemy : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private SaveThem_MiniGame manager;

    [Header("Child")]
    [SerializeField] private string childTag = string.Empty;
    /// <summary>
    /// Only one not-yet-picked child is tracked at a time. A second one entering replaces the
    /// first.
    /// </summary>
    private SaveThem_Child notPickedUpChild = null;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Check if the collision object is the child
        if (!CheckIfChild(collision, out SaveThem_Child child)) { return; }

        // Check if the child has been picked up
        if (!CheckIfPickedUp(child))
        {
            // Remember the child so Update can count it if it is picked up while still inside the
            // trigger.
            notPickedUpChild = child;
            return;
        }

        // Attack the child
        manager.ChildInRange(1);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!CheckIfChild(collision, out SaveThem_Child child))
        {
            return;
        }

        // Check if the child has been picked up
        if (!CheckIfPickedUp(child))
        {
            // This child was never counted, so there is nothing to subtract.
            notPickedUpChild = null;
            return;
        }

        // The child is no longer in range
        manager.ChildInRange(-1);
    }

    private void Update()
    {
        // No Child in range being considered
        if (notPickedUpChild == null) { return; }
        
        // A detected child has been picked up
        if (CheckIfPickedUp(notPickedUpChild))
        {
            // Clear it first so the child is counted once. Its later exit then sends the matching
            // -1.
            notPickedUpChild = null;
            manager.ChildInRange(1);
        }
    }

    private bool CheckIfChild(Collider2D collision, out SaveThem_Child child)
    {
        child = null;
        
        // If the collision object doesnt hold the Child tag
        if (collision.tag != childTag) { return false; }

        // If the collision object doesnt have the Child Component
        if (!collision.TryGetComponent(out child)) { return false; }

        return true;
    }

    private bool CheckIfPickedUp(SaveThem_Child child)
    {
        // If the child hasnt been picked up
        if (!child.HasBeenPickedup) { return false; }

        return true;
    }
}
