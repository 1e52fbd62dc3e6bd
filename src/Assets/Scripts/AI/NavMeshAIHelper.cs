namespace ZALRIVAN.AI
{
    using UnityEngine.AI;
    using UnityEngine;

    public static class NavMeshAIHelper
    {
        /// <summary>
        /// AI gets stuck since they don't have access to where on the NavMesh they can go. This will fix it and make AI go to nearest point.
        /// </summary>
        /// <param name="currentPosition">Original position.</param>
        /// <returns>Position that most likely be around original position.</returns>
        public static Vector3 GrabNearestPosition(Vector3 currentPosition)
        {
            // Only points within 0.5 units on area mask 1 (bit 0 only) count. Outside that, the
            // input comes back unchanged.
            if (NavMesh.SamplePosition(currentPosition, out NavMeshHit hit, 0.5f, 1))
                currentPosition = hit.position;

            return currentPosition;
        }

    	/// <summary>
    	/// The loop runs while i &lt; samples, so a fractional count rounds up: 2.5 gives 3 tries.
    	/// If no point lands within 1 unit of the NavMesh, this returns fallbackPos and false.
    	/// </summary>
    	public static bool TryGetRandomPosition(Vector3 center, float range, out Vector3 result, Vector3 fallbackPos, float samples = 30) 
    	{
    	    for (int i = 0; i < samples; i++) {
    	        Vector3 randomPoint = center + Random.insideUnitSphere * range; // random point in a sphere 
    	        if (NavMesh.SamplePosition(randomPoint, out NavMeshHit hit, 1.0f, 1)) { 
    	            result = hit.position;
    	            return true;
    	        }
    	    }
    	    result = fallbackPos;
    	    return false;
    	}
    }
}
