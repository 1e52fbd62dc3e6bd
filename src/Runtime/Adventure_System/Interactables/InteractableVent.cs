using ZALRIVAN;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An Adventure System Interactable that represents a vent that moves Oswald throught he office.
/// </summary>
public class InteractableVent : AdventureInteractable
{
    /// <summary>
    /// The friendly name of the vent that was used last.
    /// </summary>
    public static string VentUsed;

    /// <summary>
    /// The connected vent identifier when an oswald interact with the vent
    /// </summary>
    [SerializeField]
    private string m_connectedIdentifier = string.Empty;

    /// <summary>
    /// Animation file for oswald when stepping into the vent
    /// </summary>
    public string EnterAnim;

    /// <summary>
    /// Animation filename for oswald when exiting the vent
    /// </summary>
    public string ExitAnim;

    /// <summary>
    /// Gets all vents interactables currently active adventures.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<InteractableVent> ActiveVents => AdventureInteractable.adventureInteractables.Where((AdventureInteractable i) => i is InteractableVent).Select((AdventureInteractable i) => i as InteractableVent);

    

    /// <summary>
    /// Defaults to empty when not set in the inspector.
    /// </summary>
    public string ConnectedIdentifier => m_connectedIdentifier;

    public void Enter()
    {
        // Plays only when the custom animator is a VFXPlayer. Otherwise nothing happens.
        VFXPlayer effect = GetCustomAnimator as VFXPlayer;
        if (effect is not null)
        {
            effect.Play(EnterAnim);
        }
    }

    public void Exit()
    {
        VFXPlayer effect = GetCustomAnimator as VFXPlayer;
        if (effect is not null)
        {
            effect.Play(ExitAnim);
        }
    }

    public void Lock()
    {
        // Without a VentMapping asset this does nothing. Otherwise it locks the first connection
        // that lists this vent's Identifier at either end, and that connection is shared with the
        // vent at the other end.
        if (SingletonSO<VentMapping>.Instance)
        {
            if(SingletonSO<VentMapping>.Instance.TryGetPathData(Identifier, out VentConnectionHandle handle))
            {
                handle.Lock();
            }
        }
    }

    public void Unlock()
    {
        if (SingletonSO<VentMapping>.Instance)
        {
            if(SingletonSO<VentMapping>.Instance.TryGetPathData(Identifier, out VentConnectionHandle handle))
            {
                handle.Unlock();
            }
        }
    }

    /// <summary>
    /// Makes oswald use the vent this script is attached to.
    /// </summary>
    public override void OnInteract(Component sender)
    {
        // Both values are set before base.OnInteract runs, so anything it triggers already sees
        // this vent and the vent load type.
        VentUsed = Identifier;
        LocationManager.RoomLoadType = RoomLoadType.Playable_Vent;
        base.OnInteract(sender);
    }

    /// <summary>
    /// Simple called that makes Oswald use the vent script is attached to.
    /// </summary>
    public void InteractCall()
    {
        VentUsed = Identifier;
        LocationManager.RoomLoadType = RoomLoadType.Playable_Vent;
        // This matches OnInteract but uses GameManager's Oswald as sender. It calls the base
        // directly, so no override of OnInteract runs.
        base.OnInteract(GameManager.Instance.Oswald);
    }
}

[System.Serializable]
public class VentConnectionHandle
{
    /// <summary>
    /// The lock starts false until Lock is called.
    /// </summary>
    public VentConnectionHandle(string p1, string p2)
    {
        m_ventPoint1 = p1;
        m_ventPoint2 = p2;
    }

    /// <summary>
    /// Default lock value
    /// </summary>
    [SerializeField]
    private bool m_isLocked;

    [SerializeField]
    private string m_ventPoint1;
    [SerializeField]
    private string m_ventPoint2;

    public string VentPoint1 => m_ventPoint1;
    public string VentPoint2 => m_ventPoint2;

    /// <summary>
    /// Lock state belongs to the connection, so both endpoint vents see the same value.
    /// </summary>
    public void Lock() => m_isLocked = true;
    public void Unlock() => m_isLocked = false;
}

public class VentMapping : SingletonSO<VentMapping>
{
    [SerializeField]
    private VentConnectionHandle[] VentConnections;

    /// <summary>
    /// Only the first connection with a matching endpoint is returned. A null or empty array gives
    /// false and a null handle.
    /// </summary>
    public bool TryGetPathData(string ventIdentifier, out VentConnectionHandle connection)
    {
        if (VentConnections is not null)
        {
            if (VentConnections.Length > 0)
            {
                foreach (VentConnectionHandle handle in VentConnections)
                {
                    // Null identifiers compare as empty strings, so a null id matches an endpoint
                    // left null or empty.
                    if ((handle.VentPoint1 ?? "") == (ventIdentifier ?? "") ||
                        (handle.VentPoint2 ?? "") == (ventIdentifier ?? ""))
                    {
                        connection = handle;
                        return true;
                    }
                }
            }
        }

        connection = null;
        return false;
    }
}
