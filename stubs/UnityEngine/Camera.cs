// Stand-in for the Unity engine: Camera. Nothing is drawn; the screen, viewport and world map onto each other
// orthographically (orthographicSize high, Screen's aspect wide), placed by the camera's transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Enabled = new List<Camera>();

        public float orthographicSize { get; set; } = 5f;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var camera in s_Enabled)
                    if (camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        internal override void OnEngineEnabledChanged(bool enabled)
        {
            s_Enabled.Remove(this);
            if (enabled) s_Enabled.Add(this);
        }

        internal override void OnEngineDestroy() => s_Enabled.Remove(this);

        /// <summary>
        /// Always Screen's width over height, or 1 when the height is 0; Unity's aspect is public
        /// and can be set.
        /// </summary>
        float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        Vector2 viewSize => new Vector2(2f * orthographicSize * aspect, 2f * orthographicSize);

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 size = viewSize;
            var local = new Vector3((position.x - 0.5f) * size.x, (position.y - 0.5f) * size.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 size = viewSize;
            return new Vector3(local.x / size.x + 0.5f, local.y / size.y + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
            => ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));

        // Orthographic: the ray starts on the camera's plane at the screen point and looks forward.
        public Ray ScreenPointToRay(Vector3 position)
            => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);

        // The part of the world in view (on the camera's plane, deep along z).
        internal Bounds ViewBounds()
        {
            Vector2 size = viewSize;
            return new Bounds(transform.position, new Vector3(size.x, size.y, float.PositiveInfinity));
        }
    }
}
