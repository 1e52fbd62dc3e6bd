/*
 * Declares a component with no members, which adds no behaviour.
 */
using UnityEngine;

public class DynamicSortLayerEditor : MonoBehaviour
{
}
