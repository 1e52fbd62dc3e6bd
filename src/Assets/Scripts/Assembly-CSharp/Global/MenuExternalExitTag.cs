/*
 * Holds an exit event and flags for tracking an exit transition.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuExternalExitTag : MonoBehaviour
{
	public UnityEvent OnExit;

	public bool IsExitTransition { get; set; }

	public bool IsExitComplete { get; set; }
}
