/*
 * Teleports a rigidbody entering this trigger to the connected door's Exit and swaps which Origin
 * object is active. This happens only when the body is moving in the required direction.
 */
using UnityEngine;

public class StarvationCafeteriaDoor : MonoBehaviour
{
    [SerializeField] GameObject Origin;
    [SerializeField] StarvationCafeteriaDoor ConnectedDoor;
    [SerializeField] Transform Exit;
    [SerializeField] AbsoluteDirectionEnum EntryRequirement;

    bool CheckDirection(AbsoluteDirectionEnum direction, Vector3 velocity)
    {
        // North and South test z, while East and West test x. With East, velocity (2, 0, 0) passes
        // but (0, 0, 3) does not, and any other enum value always fails.
        switch (direction)
        {
            case AbsoluteDirectionEnum.North: return velocity.z > 0;
            case AbsoluteDirectionEnum.East: return velocity.x > 0;
            case AbsoluteDirectionEnum.South: return velocity.z < 0;
            case AbsoluteDirectionEnum.West: return velocity.x < 0;
            default: return false;
        }
    }
        
    protected void OnTriggerEnter(Collider collider)
    {
        if (CheckDirection(EntryRequirement, collider.attachedRigidbody.velocity))
        {
            collider.attachedRigidbody.MovePosition(ConnectedDoor.Exit.position);
            Origin.SetActive(false);
            ConnectedDoor.Origin.SetActive(true);
        }
    }
}
