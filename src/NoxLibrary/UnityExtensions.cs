// The Nox framework (NoxLibrary): names in the scene hierarchy.
using System.Text;
using UnityEngine;

namespace NoxLibrary
{
    public static class UnityExtensions
    {
        // The object's scene and its path from the root, e.g. "Level1:Room/Door/Lock".
        public static string GetFullName(this GameObject gameObject)
        {
            var path = new StringBuilder(gameObject.name);
            for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
                path.Insert(0, parent.name + "/");
            return gameObject.scene.name + ":" + path;
        }

        // Whether the transform or one of its parents bears the name, as Transform.IsChildOf does for a transform.
        public static bool IsChildOf(this Transform transform, string name)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.name == name) return true;
            return false;
        }
    }
}
