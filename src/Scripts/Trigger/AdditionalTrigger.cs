/*
 * Base type for components that supply an extra yes/no condition through check().
 */
using UnityEngine;

public abstract class AdditionalTrigger : MonoBehaviour {
	#region Methods
	public abstract bool check();
	#endregion
}
