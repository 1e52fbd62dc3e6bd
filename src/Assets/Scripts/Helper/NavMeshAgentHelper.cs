/*
 * Extension that measures the length of a NavMeshAgent's current path by summing its
 * corner-to-corner legs, starting from the agent's own position.
 */
namespace ZALRIVAN
{
    using UnityEngine;
    using UnityEngine.AI;

    public static class NavMeshAgentHelper
    {
        public static float GetRemainingDistance(this NavMeshAgent agent)
        {
            // -1 means there is no usable path: the agent is inactive, off the NavMesh, or has no
            // path.
            if (!agent.isActiveAndEnabled || !agent.isOnNavMesh || !agent.hasPath)
                return -1f;

            float distanceToTarget = 0;
            for (int i = 0; i < agent.path.corners.Length; i++)
            {
                if (i == 0)
                {
                    // Corners (0,0,0), (3,0,0) and (3,0,4) with the agent at the first corner give
                    // 0 + 3 + 4 = 7.
                    distanceToTarget = Vector3.Distance(agent.path.corners[0], agent.transform.position);
                }
                else
                {
                    distanceToTarget += Vector3.Distance(agent.path.corners[i], agent.path.corners[i - 1]);
                }
            }
            return distanceToTarget;
        }
    }
}
