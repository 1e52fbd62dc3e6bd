// Stand-in for Unity's Visual Scripting package: the extension that adds a component beside another one.
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T AddComponent<T>(this Object uo) where T : Component
        {
            if (uo is GameObject go) return go.AddComponent<T>();
            if (uo is Component component) return component.gameObject.AddComponent<T>();
            throw new System.NotSupportedException($"{uo?.GetType().Name} can't hold components.");
        }
    }
}
