/*
 * Runs in edit mode as well as play mode. On Start it destroys every child object and every
 * component except Transform and itself. It then removes itself, leaving a bare GameObject.
 */
using UnityEngine;


[ExecuteInEditMode]
public class CleanObject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        while (gameObject.transform.childCount > 0)
        {
            if (gameObject.transform.GetChild(0) != transform)
            {
                DestroyImmediate(gameObject.transform.GetChild(0).gameObject);
            }

        }

        // Transform cannot be removed, and this component is destroyed last so the loop can
        // finish.
        var components = gameObject.GetComponents(typeof(Component));
        for (int i = 0; i < components.Length; i++)
        {
            if (components[i].GetType() != typeof(Transform) && components[i].GetType() != typeof(CleanObject))
            {
                DestroyImmediate(components[i]);
            }
        }
        DestroyImmediate(this);
    }
}
