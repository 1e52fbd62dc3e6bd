// Stand-in for the Unity engine: ScriptableObject, a data asset. Awake and OnEnable run when it is created or loaded.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => Create(type, null);

        // Loading fills the fields before Awake and OnEnable, as Unity does for an asset.
        internal static ScriptableObject Create(Type type, Action<ScriptableObject> fill)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Cloner.FillSerializedDefaults(so);
            fill?.Invoke(so);
            PlayerLoop.Register(so);
            PlayerLoop.Message(so, "Awake");
            PlayerLoop.Message(so, "OnEnable");
            return so;
        }
    }
}
