using LazyMagic;
using UnityEngine;

/// <summary>
/// General Floor Entity base for a section of the floor that if available can be traversed
/// An edge case base. Entities inheriting from this are heavy Entities that should be traversable by the player
/// in a 2.5D environment.
/// </summary>
[ExecuteInEditMode]
public class CinematicFloor : MonoBehaviour
{
    #region Fields
    [SerializeField] BoxCollider activeCollider;
    #endregion
   
    /// <summary>
    /// y = center + extents
    /// </summary>
    public float FloorTopPositionY
    {
        // Top face in world Y, ignoring scale and rotation. For example, y 2, size.y 1 and
        // center.y 0.5 give 3.
        get => (activeCollider != null)
            ? transform.position.y + activeCollider.size.y * 0.5f + activeCollider.center.y
            : transform.position.y;
    }

    public BoxCollider ActiveCollider { get => activeCollider; }

    #region Unity Callbacks
    private void Awake()
    {
        // Replaces the serialized reference on every Awake. With no BoxCollider it becomes null
        // and the top falls back to the transform's Y.
        activeCollider = GetComponent<BoxCollider>();
    }
    #endregion
}
