/*
 * At Start, keeps the object active only in development builds (Debug.isDebugBuild) and
 * deactivates it in release builds; Update is empty.
 */
using UnityEngine;

public class EnableInDevMode : MonoBehaviour
{
    void Start()
    {
        if (Debug.isDebugBuild)
        {
            gameObject.SetActive(true);
        } 
        else
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
