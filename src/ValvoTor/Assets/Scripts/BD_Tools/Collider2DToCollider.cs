/*
 * Copies the x and y sizes of the 2D box colliders under origin onto the 3D box colliders under
 * target, with a fixed depth of 0.1.
 */
using UnityEngine;

public class Collider2DToCollider : MonoBehaviour
{
    [SerializeField] GameObject origin;
    [SerializeField] GameObject target;

    public void Convert()
    {
        try
        {
            var originalChildren = origin.GetComponentsInChildren<BoxCollider2D>();


            var replaceChildren = target.GetComponentsInChildren<BoxCollider>();

            // Colliders are paired by their order in each hierarchy. If origin has fewer, the
            // index throws, the exception is swallowed, and the remaining target colliders keep
            // their sizes.
            for (int i = 0; i < replaceChildren.Length; i++)
            {

                replaceChildren[i].size = new Vector3(originalChildren[i].size.x, originalChildren[i].size.y, 0.1f);

            }
        }
        catch (System.Exception)
        {

        }
    }
}
