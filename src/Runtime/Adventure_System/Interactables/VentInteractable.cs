// The game's own missing type, joined to InteractableVent: a vent that takes Oswald to a connected room; Oswald walks to its start point and crawls in, and can be left inside it when he comes out of one.
using UnityEngine;
using UnityEngine.Events;

public class VentInteractable : InteractableVent
{
    /// <summary>The room this vent leads to.</summary>
    public string ConnectedRoom;
    /// <summary>Which of the connections to ConnectedRoom this vent is; the vent at the other end has the same index.</summary>
    public int ConnectionIndex;
    public string MinimapExploredID;
    /// <summary>Where Oswald enters and leaves the vent.</summary>
    public Transform startAndEndPoint;
    /// <summary>Keeps Oswald inside the vent when he arrives through it, instead of placing him in the room.</summary>
    public bool DontTeleportPlayer;
    public UnityEvent OnExitVent;

    /// <summary>Oswald crawls in: the vent is marked open on the minimap and the travel to the connected room starts.</summary>
    public void EnterVent()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            SingletonMB<LocationManager>.Instance.SetVentConnectionID(ConnectionIndex);
            SingletonMB<LocationManager>.Instance.traverseType = LocationManager.TraverseType.Vent;
        }
        MinimapIconManager.UpdateVentLockState(this, false);
        Enter();
        // Oswald arrives by the connected vent (traverseType Vent), not as through an InteractableVent found by identifier.
        ZALRIVAN.RoomLoadType load = LocationManager.RoomLoadType;
        InteractCall();
        LocationManager.RoomLoadType = load;
    }

    /// <summary>Oswald stays hidden inside this vent, at its start point.</summary>
    public void InsideVent()
    {
        Oswald oswald = SingletonMB<GameManager>.Instance ? SingletonMB<GameManager>.Instance.Oswald : null;
        if (!oswald)
            return;
        if (startAndEndPoint)
            oswald.transform.position = startAndEndPoint.position;
        oswald.SetVentHidingSpot(this);
        oswald.SetHidden();
    }
}
