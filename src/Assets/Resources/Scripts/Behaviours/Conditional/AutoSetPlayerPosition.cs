/*
 * Sends the adventure player to m_location on each enable or DoSetPosition call, skipping when no
 * player instance exists.
 */
using UnityEngine;

public class AutoSetPlayerPosition : MonoBehaviour
{

    [SerializeField] private Vector3 m_location;
    private Transform m_dragPosition;

    protected void OnEnable()
    {
        DoSetPosition();
    }

    public void DoSetPosition()
    {
        AdventurePC.Instance?.SetPosition(m_location, false);
    }
}
