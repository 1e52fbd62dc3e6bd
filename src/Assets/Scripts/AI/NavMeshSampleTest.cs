/*
 * Checks whether the navigation mesh lies within a radius of this object, and draws that radius in
 * the editor.
 */
using NoxLibrary;
using UnityEngine;
using UnityEngine.AI;

public class NavMeshSampleTest : MonoBehaviour
{
    [SerializeField] private float radius = 1;

    public void DoTest()
    {
        // Area mask 1 limits the search to area index 0.
        if(NavMesh.SamplePosition(transform.position, out NavMeshHit hit, radius, 1))
		{
			Log.Error($"Hit success at {hit.position}");
		}
		else
		{
			Log.Error($"Hit failed!");
		}
    }

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(transform.position, radius);
	}
}
