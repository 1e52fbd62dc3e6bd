// Stand-in for the Unity engine: Material. It keeps the shader properties that the code sets and reads back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();

        // The material that sprite renderers start with, shared until one reads its own copy.
        internal static readonly Material s_SpritesDefault = new Material { name = "Sprites-Default" };

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            foreach (var pair in source.m_Floats) m_Floats[pair.Key] = pair.Value;
            foreach (var pair in source.m_Colors) m_Colors[pair.Key] = pair.Value;
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Floats.TryGetValue(nameID, out var value) ? value : 0f;

        // Unity keeps integer properties as floats.
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_Colors[nameID] = value;
    }
}
