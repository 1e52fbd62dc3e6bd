/*
 * Sets a SpriteRenderer's sortingOrder from the object's world position on one chosen axis, both
 * in edit mode and every frame at runtime.
 */
using UnityEngine;

[ExecuteInEditMode]
[ RequireComponent(typeof( SpriteRenderer ))]
public class DepthSpriteRendererHook : MonoBehaviour
{

    const Axis DEFAULT_AXIS_VALUE = Axis.Z;

    [SerializeField]
    Axis axis = DEFAULT_AXIS_VALUE;

    [SerializeField]
    private bool inverse = false;

    private SpriteRenderer m_spriteRenderer;

    /// <summary>
    /// Worked example: z of 0.25 gives 0.25 × -1000 = -250, and inverse flips it to 250. The int
    /// cast truncates toward zero, so z of 0.0004 gives 0.
    /// </summary>
    const float z_ratio = -1000f;

    private void OnValidate()
    {
        if (m_spriteRenderer == null)
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
        }

        DoSort();
    }
    // Use this for initialization
    void Awake()
    {
        // Awake reuses OnValidate to cache the renderer and sort once.
        OnValidate();
    }

    // Update is called once per frame
    void Update()
    {
        DoSort();
    }

    protected void DoSort()
    {
        switch(axis)
        {
            case Axis.X: {
                m_spriteRenderer.sortingOrder = (int)(transform.position.x * z_ratio * ( inverse ? -1f : 1f ));
            }
            break;

            case Axis.Y: {
                m_spriteRenderer.sortingOrder = (int)(transform.position.y * z_ratio * ( inverse ? -1f : 1f ));
            }
            break;

            // Any unlisted value falls through to the Z case.
            default:
            case Axis.Z: {
                m_spriteRenderer.sortingOrder = (int)(transform.position.z * z_ratio * ( inverse ? -1f : 1f ));
            }
            break;
        }
    }

    enum Axis
    {
        X,
        Y,
        Z,
    }
}
