/*
 * Declares a component with no members, which adds no behaviour.
 */
using UnityEngine;
	
[ExecuteInEditMode]
public class AutoScaleByColliderSize : MonoBehaviour
{
}
