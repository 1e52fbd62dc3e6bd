/*
 * A component that declares no fields or methods.
 */
using UnityEngine;

public class NavMeshAssistant : MonoBehaviour
{
    
}
