/*
 * An empty component that has no fields or behaviour.
 */
using UnityEngine;

public class NPCControllerUtility : MonoBehaviour {
    
}
