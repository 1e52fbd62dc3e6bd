/*
 * Moves m_target to the world position m_location on each enable or DoSetPosition call; an
 * unassigned target is skipped.
 */
using UnityEngine;

public class AutoSetOtherPosition : MonoBehaviour
{

    [SerializeField] private Transform m_target;
    [SerializeField] private Vector3 m_location;
    private Transform m_dragPosition;

    protected void OnEnable()
    {
        DoSetPosition();
    }

    public void DoSetPosition()
    {
        if (m_target)
        {
            m_target.position = m_location;
        }
    }
}
