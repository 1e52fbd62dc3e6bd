// Stand-in for Unity's Core Render Pipeline package: Volume, VolumeProfile, VolumeComponent. Post-processing
// settings that the code sets and reads back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        [SerializeField] VolumeProfile m_Profile;
        [SerializeField, Range(0f, 1f)] float m_Weight = 1f;

        public VolumeProfile profile { get => m_Profile; set => m_Profile = value; }
        public float weight { get => m_Weight; set => m_Weight = Mathf.Clamp01(value); }
    }

    public class VolumeProfile : ScriptableObject
    {
        // Each override keeps its class, as Unity keeps it a sub-asset of its own type: in JSON data it names it in "$type".
        [Newtonsoft.Json.JsonProperty(ItemTypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto)]
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
                if (c is T found && found) { component = found; return true; }
            component = null;
            return false;
        }

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (TryGet(out T _)) throw new InvalidOperationException("Component already exists in the volume");
            var component = ScriptableObject.CreateInstance<T>();
            component.SetAllOverridesTo(overrides);
            components.Add(component);
            return component;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;

        internal void SetAllOverridesTo(bool state)
        {
            foreach (var field in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (field.GetValue(this) is VolumeParameter parameter) parameter.overrideState = state;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class VolumeComponentMenuAttribute : Attribute
    {
        public VolumeComponentMenuAttribute(string menu) { }
    }

    public interface IPostProcessComponent
    {
        bool IsActive();
        bool IsTileCompatible();
    }
}
