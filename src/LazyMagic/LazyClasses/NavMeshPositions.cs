// LazyMagic (the maker's own library): LazyClasses' navigation helper, a position brought onto the NavMesh.
using UnityEngine;
using UnityEngine.AI;

namespace LazyMagic.LazyClasses
{
    public static class NavMeshPositions
    {
        const float SearchRadius = 0.5f;

        // The nearest point of the NavMesh within half a unit, or the position itself when none is found.
        public static Vector3 GrabNearestPosition(this Vector3 position)
        {
            return NavMesh.SamplePosition(position, out NavMeshHit hit, SearchRadius, NavMesh.AllAreas) ? hit.position : position;
        }
    }
}
