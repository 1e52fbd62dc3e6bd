/*
 * Declares a component with no members, which adds no behaviour.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal; 

public class DynamicLayerTargeting : MonoBehaviour
{
}
