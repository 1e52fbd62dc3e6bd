// LazyMagic (the maker's own library): Extesions, corners of a Bounds on the XY plane.
using UnityEngine;

namespace LazyMagic.Extesions
{
    public static class BoundsExtensions
    {
        public static Vector3 GetTopRight(this Bounds bounds) => new Vector3(bounds.max.x, bounds.max.y, bounds.center.z);

        public static Vector3 GetBottomRight(this Bounds bounds) => new Vector3(bounds.max.x, bounds.min.y, bounds.center.z);
    }
}
