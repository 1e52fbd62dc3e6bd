using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ColliderVisualizer : MonoBehaviour
{

    #region Tooltip

    public bool visualize = true;
    public bool appearOnSelected = true;
    public Color color;

    #endregion

    private Collider[] colliders;

    public void OnDrawGizmos()
    {
        if (!visualize) return;
        draw();
    }

    private void OnDrawGizmosSelected()
    {
        // Draws on selection only when always-on drawing is off and appearOnSelected is set, so a
        // shape is never drawn twice in one pass.
        if (visualize || !appearOnSelected) return;
        draw();
    }

    private void draw()
    {
        if (
            // if the colliders array is null, empty or equal to null for an unknown reason
            colliders == null || colliders.Length == 0 || colliders[0] == null
            )
        {
            // The cache is refilled only when it is empty or its first entry is destroyed, so
            // colliders added later may not be drawn.
            colliders = gameObject.GetComponents<Collider>();
        }

        // if custom equality operator equals color object's each rgba component to 0,
        // in other words if there isn't manual set color
        if (color.a == color.g && color.g == color.b && color.b == color.r && color.r == 0f)
        {
            // The random color is stored back into the field, so it stays the same after the first
            // draw; alpha 0.5 keeps it translucent.
            color = new Color(getRandomColorComponent(), getRandomColorComponent(), getRandomColorComponent(), 0.5f);
        }

        Gizmos.color = color;
        // Shapes are drawn in local space, so the collider's center and size follow this
        // transform's position, rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        // Only box and sphere colliders are drawn; all other collider types are skipped.
        foreach (var c in colliders)
        {
            if (c is BoxCollider) {
                BoxCollider bc = (BoxCollider)c;
                Gizmos.DrawCube(bc.center, bc.size);
            } 
            else if (c is SphereCollider) {
                SphereCollider sc = (SphereCollider)c;
                Gizmos.DrawSphere(sc.center, sc.radius);
            }
                   
        }

        float getRandomColorComponent()
        {
            return Random.Range(0f, 1f);
        }

    }
}
