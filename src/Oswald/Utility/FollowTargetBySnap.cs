/*
 * Copies a target's world position every frame, and in edit mode too when InEditMode is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowTargetBySnap : MonoBehaviour
{
	public bool InEditMode = false;
	[SerializeField]
	private GameObject Target;
	
    private void Update()
	{
		if(!InEditMode && !Application.isPlaying)
				return;
		if(Target)
		{
			transform.position = Target.transform.position;
		}
	}
}
