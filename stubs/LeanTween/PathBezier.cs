// Stand-in for LeanTween's bezier path example (DentedPixel.LTExamples): PathBezier moves an object along a
// cubic bezier path through its control points, tweened by LeanTween.
using UnityEngine;

namespace DentedPixel.LTExamples
{
    public class PathBezier : MonoBehaviour
    {
        // Control points, four to a segment: start, first handle, second handle, end.
        public Transform[] trans = new Transform[0];
        // The object that travels; this object when unset.
        public Transform avatar;
        public float time = 1f;

        Vector3[] points = new Vector3[0];

        // Moves each segment's handles by up to the given distance in the plane.
        public void Randomize(float amount)
        {
            for (int i = 0; i < trans.Length; i++)
                if (i % 4 == 1 || i % 4 == 2)
                    trans[i].position += (Vector3)(Random.insideUnitCircle * amount);
        }

        public void InitPath()
        {
            points = new Vector3[trans.Length - trans.Length % 4];
            for (int i = 0; i < points.Length; i++) points[i] = trans[i].position;
        }

        // Travels the path from start to end, or back when not forward.
        public void Move(bool forward)
        {
            if (points.Length == 0) return;
            Transform mover = avatar ? avatar : transform;
            LeanTween.cancel(mover.gameObject);
            LeanTween.value(mover.gameObject, 0f, 1f, time).setOnUpdate((float r) => mover.position = Point(forward ? r : 1f - r));
        }

        Vector3 Point(float ratio)
        {
            int segments = points.Length / 4;
            float s = Mathf.Clamp01(ratio) * segments;
            int i = Mathf.Min((int)s, segments - 1);
            float t = s - i;
            Vector3 a = points[i * 4], b = points[i * 4 + 1], c = points[i * 4 + 2], d = points[i * 4 + 3];
            float u = 1f - t;
            return u * u * u * a + 3f * u * u * t * b + 3f * u * t * t * c + t * t * t * d;
        }
    }
}
