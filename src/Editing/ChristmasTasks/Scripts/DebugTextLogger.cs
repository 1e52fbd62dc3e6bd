/*
 * Empty MonoBehaviour. Its Start and Update both run but do nothing.
 */
using UnityEngine;

public class DebugTextLogger : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
        
    }
}
