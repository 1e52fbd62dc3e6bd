/*
 * Detects floor under a character by box-casting downward against the Floor layer each physics
 * step. The hit is kept so callers can ask whether the character is grounded and how far away the
 * floor is.
 */
using UnityEngine;

public class PlatformerFeet : MonoBehaviour
{
    [SerializeField] Vector3 size = Vector3.one;
    [SerializeField] float length = .1f;
    [SerializeField] float floorDistanceError = .005f;

    private RaycastHit2D hitInfo;
    private bool m_isgrounded { get; set; }
    private int m_floorMask;




    public float DistanceToFloor()
    {
        if (!this.hitInfo)
        {
            return 0;
        }
        return this.hitInfo.distance; 
    }

    public bool IsGrounded()
    {
        return this.m_isgrounded;
    }

    public void CheckFloor()
    {
        // The RaycastHit2D converts to true when a collider was hit within length; the z of size
        // is dropped for the 2D cast.
        this.m_isgrounded = (this.hitInfo = Physics2D.BoxCast(this.transform.position, this.size, 0, Vector3.down, this.length, this.m_floorMask));
    }

    private void Awake()
    {
        this.m_floorMask = LayerMask.GetMask("Floor");
    }

    private void FixedUpdate()
    {
        CheckFloor();
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(transform.position, size);
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(transform.position + (m_isgrounded ? hitInfo.distance * Vector3.down : Vector3.down * length), size);
    }
}
