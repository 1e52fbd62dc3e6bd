/*
 * Edit-mode helper that bakes the transform's scale into the box collider's size, resets the scale
 * to one, then removes itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoFixCollider : MonoBehaviour
{
	void Start()
	{
        BoxCollider box = GetComponent<BoxCollider>();
        if (box is not null && box != null && transform.localScale != Vector3.one)
        {
            Vector3 scale = transform.localScale;
            // Multiplies component by component: size (1,2,1) with scale (2,3,1) becomes (2,6,1).
            box.size = new Vector3(box.size.x * scale.x, box.size.y * scale.y, box.size.z * scale.z);
            transform.localScale = Vector3.one;
        }
        
        DestroyImmediate(this);
	}
}
