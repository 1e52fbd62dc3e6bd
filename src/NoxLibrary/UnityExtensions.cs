// The Nox framework (NoxLibrary): names in the scene hierarchy.
using System.Collections.Generic;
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

        // The nearest descendant at any depth named so, or reached by the path ("Body/Holes") from one; null when none.
        public static Transform FindDeepChild(this Transform parent, string name)
        {
            var pending = new Queue<Transform>();
            pending.Enqueue(parent);
            while (pending.Count > 0)
            {
                Transform current = pending.Dequeue();
                Transform found = current.Find(name);
                if (found != null) return found;
                for (int i = 0; i < current.childCount; i++)
                    pending.Enqueue(current.GetChild(i));
            }
            return null;
        }
    }
}
