/*
 * Small geometric helpers: a sign comparison, a signed pick of the larger magnitude built on it,
 * and a test of whether a circle overlaps an axis-aligned box.
 */
using UnityEngine;

namespace LanreRex.LightPainter2D {
    public static class MathUtils {

        /// <summary>
        /// Zero counts as sharing a sign with anything, so only a strictly positive and strictly
        /// negative pair returns false.
        /// </summary>
        public static bool SameSign(float a, float b) {
            // if they have different signs
            if ((a > 0 && b < 0) || (a < 0 && b > 0)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the larger-magnitude value with a's sign. For a=2, b=-5 it picks -5, which
        /// differs in sign from 2 and is negated to 5. On equal magnitudes b is picked. When a is 0
        /// SameSign always holds, so b comes back unchanged.
        /// </summary>
        public static float AbsMax(float a, float b) {
            float newMax = Mathf.Abs(a) > Mathf.Abs(b) ? a : b;
            if (!SameSign(newMax, a)) {
                newMax = -newMax;
            }
            return newMax;
        }

        public static bool CircleAABBIntersection(Vector2 center, float radius, Vector2 min, Vector2 max) {
            // Clamping the center into the box gives the box point nearest to it. Comparing
            // squared distances avoids a square root and counts touching as overlap. For center
            // (0,0), radius 1 and box (1,-1)-(2,1), the nearest point is (1,0) at squared distance
            // 1, so the result is true.
            Vector2 closestPoint = new Vector2(
                Mathf.Clamp(center.x, min.x, max.x),
                Mathf.Clamp(center.y, min.y, max.y)
            );
            return (center - closestPoint).sqrMagnitude <= (radius * radius);
        }
    }
}
