/*
 * Listens for node events from a CinematicFloorMovement on this object or a parent and, when
 * FaceOnNextNode is set, turns this object's VFXPlayer toward each node the mover heads for next.
 */
using UnityEngine;

/// <summary>
/// A helper class to interact with VFX systems
/// </summary>
[RequireComponent(typeof(VFXPlayer))]
public class CFM_VFXPlayerAssistant : VFXPlayerAssistant
{

    [SerializeField] bool FaceOnNextNode;

    public void SetFaceOnNextNode(bool flag) { FaceOnNextNode = flag; }

    public virtual void OnNodeNext(CinematicFloorMovementPointsNode node)
    {
        if (FaceOnNextNode)
        {
            GetComponent<VFXPlayer>().FaceTo(node.transform);
        }
    }

    public virtual void OnNodeReached(CinematicFloorMovementPointsNode node)
    {
    }
}
